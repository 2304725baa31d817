using System;

namespace CanMonitor
{
    /// <summary>
    /// Elementary ELM327 response message type 
    /// </summary>
    public struct ELM_MSG
    {
        public string message;
        public UInt32 TimeStamp;

        /// <summary>
        /// Copies of this struct share the same message string and carry their own timestamp.
        /// </summary>
        public ELM_MSG(string Value,UInt32 Time)
        {
            message = Value;
            TimeStamp = Time;
        }

    }
}
