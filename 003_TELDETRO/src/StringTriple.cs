/// <summary>
/// Trois textes d'un périphérique relevés par UsbEtape0 : Caption, Name et Description, dans cet
/// ordre.
/// </summary>
public sealed class StringTriple
{
    private readonly string first;
    private readonly string second;
    private readonly string third;

    public StringTriple(string first, string second, string third)
    {
        this.first = first;
        this.second = second;
        this.third = third;
    }

    public string GetThird()
    {
        return third;
    }
}
