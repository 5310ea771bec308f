using System;

namespace NorvaVia.IO.COFE.UserControls.Model
{
    /// <summary>
    /// Kind of an entry as the lists show it; flags combine (a shortcut is File | Link).
    /// </summary>
    [Flags]
    public enum EntryType
    {
        Directory = 1,
        Special = 2,
        File = 4,
        Link = 8,
        Redirect = 16
    }
}
