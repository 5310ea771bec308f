using System;

namespace NorvaVia.IO.COFE.Tools
{
    /// <summary>What ContextMenuWrapperExA asks its caller before the menu of items is shown.</summary>
    public class QueryMenuItemsEventArgsExA : EventArgs
    {
        public IFileSystemInfoExA[] SelectedItems { get; private set; }
        public string[] GrayedItems { get; set; }
        public string[] HiddenItems { get; set; }
        public string[] ExtraMenuItems { get; set; }
        public bool QueryContextMenu { get; set; }
        public bool QueryContextMenu2 { get; set; }
        public bool QueryContextMenu3 { get; set; }

        public QueryMenuItemsEventArgsExA(IFileSystemInfoExA[] selectedItems)
        {
            SelectedItems = selectedItems;
            // The arrays start empty, not null, so handlers can read them without null checks.
            GrayedItems = new string[0]; HiddenItems = new string[0]; ExtraMenuItems = new string[0];
            // Only the first query is on by default; QueryContextMenu2 and QueryContextMenu3 start
            // off.
            QueryContextMenu = true;
        }
    }

    /// <summary>A chosen menu command; clearing ContinueInvoke stops it.</summary>
    public class InvokeCommandEventArgsExA : EventArgs
    {
        public string Command { get; private set; }
        public string Info { get; private set; }
        public uint CmdID { get; private set; }
        public IFileSystemInfoExA[] SelectedItems { get; private set; }
        public bool ContinueInvoke { get; set; }

        public InvokeCommandEventArgsExA(string command, string info, uint cmdID, IFileSystemInfoExA[] selectedItems)
        {
            Command = command; Info = info; CmdID = cmdID; SelectedItems = selectedItems;
            // The command runs unless a handler sets this to false.
            ContinueInvoke = true;
        }
    }

    public delegate void QueryMenuItemsEventHandlerExA(object sender, QueryMenuItemsEventArgsExA e);
    public delegate void InvokeCommandEventHandlerExA(object sender, InvokeCommandEventArgsExA e);
}
