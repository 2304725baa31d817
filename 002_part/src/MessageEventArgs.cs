using System;

/// <summary>
/// Carries one message string; ToString returns it unchanged, null included.
/// </summary>
public sealed class MessageEventArgs : EventArgs
{
    public MessageEventArgs(string message)
    {
        this.message = message;
    }

    public override string ToString()
    {
        string	result	= message;
        return result;
    }

    private string	message;
}
