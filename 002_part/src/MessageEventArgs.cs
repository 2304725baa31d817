/*
 * Event data that carries a single message string, returned by ToString.
 */
using System;

public sealed class MessageEventArgs : EventArgs
{
    public MessageEventArgs(string message)
    {
        this.message = message;
    }

    public override string ToString()
    {
        return message;
    }

    private string	message;
}
