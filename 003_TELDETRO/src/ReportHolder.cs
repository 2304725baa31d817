/*
 * Holds one List<ReportItem> by reference; GetItems returns the list SetItems stored, or null
 * until it is set.
 */
using System.Collections.Generic;
using TELDETRO;

public sealed class ReportHolder
{
    private List<ReportItem> items;

    public List<ReportItem> GetItems()
    {
        return items;
    }

    public void SetItems(List<ReportItem> value)
    {
        items = value;
    }
}
