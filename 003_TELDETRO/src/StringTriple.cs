/// <summary>
/// Trois textes d'un périphérique relevés par UsbEtape0 : Caption, Name et Description, dans cet
/// ordre.
/// </summary>
public sealed class StringTriple
{
    private readonly string caption;
    private readonly string name;
    private readonly string description;

    public StringTriple(string caption, string name, string description)
    {
        this.caption = caption;
        this.name = name;
        this.description = description;
    }

    public string GetDescription()
    {
        return description;
    }
}
