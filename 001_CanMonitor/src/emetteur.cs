/*
 * Named event source. Forms raise evtHandler through envoyerEvt, which calls the subscribers
 * synchronously with the émetteur as sender. ToString returns the name given at construction.
 */
using System.Diagnostics;

namespace CanMonitor
{
    public sealed class émetteur
    {
        public émetteur(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }

        public delegate void MessageEventHandler(object sender, myEventArgs e);

        public event MessageEventHandler evtHandler
        {
            add { handler += value; }
            remove { handler -= value; }
        }

        /// <summary>
        /// Raises evtHandler with this émetteur as the sender.
        /// </summary>
        public void envoyerEvt(myEventArgs e)
        {
            // With no subscriber, the event is dropped silently.
            if (handler != null)
                handler(this, e);
        }

        private string	text;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MessageEventHandler	handler;
    }
}
