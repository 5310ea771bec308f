/*
 * Flags choosing where a custom command appears. The SelectionItems names share bits with
 * ctToolbar and ctContextMenu.
 */
using System;

namespace NorvaVia.IO.COFE
{
    [Flags]
    public enum CustomCommandType
    {
        ctToolbar = 0x00000002,
        ctContextMenu = 0x00000004,
        ctOrganizeMenu = 0x00000008,
        SelectionItemsMainMenu = ctToolbar,
        SelectionItemsContextMenu = ctContextMenu,
    }
}
