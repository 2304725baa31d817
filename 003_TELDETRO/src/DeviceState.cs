/*
 * Carries four flags, an item count and a list of Record entries.
 */
using System.Collections.Generic;

internal struct DeviceState
{
    public bool IsEnabled;

    public bool IsActive;

    public bool IsSelected;

    public bool IsLocked;

    public int ItemCount;

    public List<Record> Items;
}
