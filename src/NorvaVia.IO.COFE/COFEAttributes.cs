/*
 * Flag values for items. Modifiable, RequiresTempPath and WritableContent reuse the bits of the
 * three flags above them, so each pair tests identically.
 */
using System;
using System.IO.Tools;

namespace NorvaVia.IO.COFE
{
    [Flags]
    public enum COFEAttributes
    {
        None = 0x0001,
        SubEntriesCanChange = 0x0002,
        LinkCollections = 0x0004,
        CustomSortMethod = 0x0008,
        Modifiable = SubEntriesCanChange,
        RequiresTempPath = LinkCollections,
        WritableContent = CustomSortMethod,
    }
}
