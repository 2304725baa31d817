using System.Diagnostics;

/// <summary>
/// Pairs a display text with a MessageEventHandler; ToString returns the text as given, so null
/// stays null.
/// </summary>
public sealed class MessageSource
{
    public MessageSource(string text)
    {
        this.text = text;
    }

    public override string ToString()
    {
        string	result	= text;
        return result;
    }

    public delegate void MessageEventHandler(object sender, MessageEventArgs e);

    private string	text;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private MessageEventHandler	handler;
}
