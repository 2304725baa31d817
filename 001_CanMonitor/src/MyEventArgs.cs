/*
 * Event arguments holding one text message, readable only through ToString, which returns it
 * unchanged.
 */
using System;

namespace CanMonitor
{
    public class myEventArgs : EventArgs
    {
        private string _message;

        public myEventArgs(string message)
        {
            _message = message;
        }

        public override string ToString()
        {
            return _message;
        }
    }
}
