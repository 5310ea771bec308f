// Replacement for System.IO.Tools.ContextMenuWrapper of the shell library DirectoryInfoEx: the
// Windows shell menu is not to be had, so it shows a WinForms menu of the verbs "open" and "delete"
// and the extra items it is given, and returns the chosen one.
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace System.IO.Tools
{
    public class QueryMenuItemsEventArgs : EventArgs
    {
        public string[] GrayedItems { get; set; }
        public string[] HiddenItems { get; set; }
        /// <summary>Captions added to the menu; "\" makes a submenu, "---" a separator.</summary>
        public string[] ExtraMenuItems { get; set; }
        public bool QueryContextMenu { get; set; }
        public bool QueryContextMenu2 { get; set; }
        public bool QueryContextMenu3 { get; set; }
    }

    public class MouseHoverEventArgs : EventArgs
    {
        public string Command { get; private set; }
        public string Info { get; private set; }
        public uint CmdID { get; private set; }
        public MouseHoverEventArgs(string command, string info, uint cmdID) { Command = command; Info = info; CmdID = cmdID; }
    }

    public class BeforePopupEventArgs : EventArgs { }

    public class InvokeCommandEventArgs : EventArgs
    {
        public string Command { get; private set; }
        public string Info { get; private set; }
        public uint CmdID { get; private set; }
        public bool ContinueInvoke { get; set; }
        public InvokeCommandEventArgs(string command, string info, uint cmdID) { Command = command; Info = info; CmdID = cmdID; }
    }

    public delegate void QueryMenuItemsEventHandler(object sender, QueryMenuItemsEventArgs e);
    public delegate void MouseHoverEventHandler(object sender, MouseHoverEventArgs e);
    public delegate void BeforePopupEventHandler(object sender, BeforePopupEventArgs e);
    public delegate void InvokeCommandEventHandler(object sender, InvokeCommandEventArgs e);

    public class ContextMenuWrapper
    {
        public event QueryMenuItemsEventHandler OnQueryMenuItems;
        public event MouseHoverEventHandler OnMouseHover;
        public event BeforePopupEventHandler OnBeforePopup;
        public event InvokeCommandEventHandler OnBeforeInvokeCommand;

        static readonly string[] verbs = { "open", "delete" };

        /// <summary>Shows the menu at pt (screen) and returns the chosen caption or verb, null when closed without a choice.</summary>
        public string Popup(FileSystemInfoEx[] items, Point pt)
        {
            QueryMenuItemsEventArgs query = new QueryMenuItemsEventArgs()
            { GrayedItems = new string[0], HiddenItems = new string[0], ExtraMenuItems = new string[0], QueryContextMenu = true };
            if (OnQueryMenuItems != null) OnQueryMenuItems(this, query);
            string chosen = null;
            using (ContextMenuStrip menu = new ContextMenuStrip())
            {
                List<string> captions = new List<string>();
                // Only QueryContextMenu is read here, and it adds just the two verbs;
                // QueryContextMenu2 and QueryContextMenu3 are ignored in this stub, whereas the
                // library uses them to query the shell's IContextMenu2 and IContextMenu3 handlers
                // for their entries.
                if (query.QueryContextMenu) captions.AddRange(verbs);
                captions.AddRange(query.ExtraMenuItems ?? new string[0]);
                foreach (string caption in captions.Where(c => !(query.HiddenItems ?? new string[0]).Contains(c)))
                {
                    ToolStripItemCollection level = menu.Items;
                    string[] parts = caption.Split('\\');
                    for (int i = 0; i < parts.Length - 1; i++)
                    {
                        ToolStripMenuItem sub = level.OfType<ToolStripMenuItem>().FirstOrDefault(m => m.Text == parts[i] && m.Tag == null);
                        if (sub == null) level.Add(sub = new ToolStripMenuItem(parts[i]));
                        level = sub.DropDownItems;
                    }
                    if (parts[parts.Length - 1] == "---") { level.Add(new ToolStripSeparator()); continue; }
                    ToolStripMenuItem item = new ToolStripMenuItem(parts[parts.Length - 1]) { Tag = caption, Enabled = !(query.GrayedItems ?? new string[0]).Contains(caption) };
                    item.Click += (s, e) => chosen = caption;
                    // Hovering reports an empty Info and a CmdID of 0 in this stub, unlike the
                    // library's shell menu, which passes the item's help text and command id.
                    item.MouseEnter += (s, e) => { if (OnMouseHover != null) OnMouseHover(this, new MouseHoverEventArgs(caption, "", 0)); };
                    level.Add(item);
                }
                if (OnBeforePopup != null) OnBeforePopup(this, new BeforePopupEventArgs());
                bool closed = false;
                menu.Closed += (s, e) => closed = true;
                menu.Show(pt);
                while (!closed) { Application.DoEvents(); Threading.Thread.Sleep(10); }
                Application.DoEvents();
            }
            if (chosen == null) return null;
            InvokeCommandEventArgs invoke = new InvokeCommandEventArgs(chosen, "", 0) { ContinueInvoke = true };
            if (OnBeforeInvokeCommand != null) OnBeforeInvokeCommand(this, invoke);
            // The shell's delete asks first, so does this one.
            if (invoke.ContinueInvoke && verbs.Contains(chosen) && (chosen == "open" || MessageBox.Show("Delete " + string.Join(", ", items.Select(i => i.Name)) + "?",
                "Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes))
                foreach (FileSystemInfoEx item in items)
                    if (chosen == "open") Process.Start(item.FullName);
                    else item.Delete();
            return chosen;
        }
    }
}
