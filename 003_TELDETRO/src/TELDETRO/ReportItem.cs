/*
 * Stores a label and a list of arbitrary objects behind get and set methods.
 */
using System.Collections.Generic;

namespace TELDETRO;

public sealed class ReportItem
{
    private string? label;

    private List<object>? items;

    public string? GetLabel()
    {
        return label;
    }

    public void SetLabel(string e)
    {
        label = e;
    }

    /// <summary>
    /// Null until SetItems runs; afterwards the caller's own list, not a copy.
    /// </summary>
    public List<object>? GetItems()
    {
        return items;
    }

    public void SetItems(List<object> e)
    {
        items = e;
    }
}
