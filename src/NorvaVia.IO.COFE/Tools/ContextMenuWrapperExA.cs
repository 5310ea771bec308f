/*
 * Shows a context menu for IFileSystemInfoExA items by handing the work to a ContextMenuWrapper,
 * which works on FileSystemInfoEx. Popup maps each caller item to its embedded FileSystemInfoEx in
 * _lookupList, passes virtual items to COFETools.CreateTemporaryItem, then runs the wrapped popup.
 * While the popup runs, the handlers set up in the constructor forward the wrapper's events to
 * this class's delegates with the caller items attached, merge in commands from
 * CustomCommandProviderLibrary, and take over delete for virtual or wrapped items. A chosen custom
 * command is executed here instead of being returned. Popup clears _lookupList before filling it
 * and again in its finally block.
 */
using System;
using System.Collections.Generic;
using System.IO.Tools;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using SearchOption = System.IO.SearchOption;

namespace NorvaVia.IO.COFE.Tools
{
    public class ContextMenuWrapperExA
    {
        /// <summary>
        /// Public delegate fields. Each one is optional and is checked for null before it is
        /// raised. OnBeforePopup receives the wrapper's arguments unchanged.
        /// </summary>
        public MouseHoverEventHandler OnMouseHover = null;
        public QueryMenuItemsEventHandlerExA OnQueryMenuItems = null;
        public InvokeCommandEventHandlerExA OnBeforeInvokeCommand = null;
        public BeforePopupEventHandler OnBeforePopup = null;

        /// <summary>
        /// Filled by the query handler each time the wrapper asks for menu items. It is then read
        /// by the hover handler and by Popup to match a caption back to its command.
        /// </summary>
        CustomCommandExA[] _customCommandList;

        /// <summary>
        /// Maps each distinct caller item to the FileSystemInfoEx handed to the wrapper. Its keys
        /// are the item list passed to every event and acted on by delete.
        /// </summary>
        Dictionary<IFileSystemInfoExA, FileSystemInfoEx> _lookupList = new Dictionary<IFileSystemInfoExA, FileSystemInfoEx>();
        ContextMenuWrapper _wrapper = new ContextMenuWrapper();
        public ContextMenuWrapperExA()
            : base()
        {
            // The subscriber's answers are copied into e first, and the provider's commands are
            // layered on top. Disabled names are appended to the grayed list, customMenuOnly
            // clears all three QueryContextMenu flags even if the subscriber set them, and
            // context-menu commands are appended as extra items.
            _wrapper.OnQueryMenuItems += delegate(object s, QueryMenuItemsEventArgs e)
            {
                if (OnQueryMenuItems != null)
                {
                    var list = new List<IFileSystemInfoExA>(_lookupList.Keys);
                    var queryArgs = new QueryMenuItemsEventArgsExA(list.ToArray());
                    OnQueryMenuItems(this, queryArgs);

                    e.GrayedItems = queryArgs.GrayedItems;
                    e.HiddenItems = queryArgs.HiddenItems;
                    e.ExtraMenuItems = queryArgs.ExtraMenuItems;
                    e.QueryContextMenu = queryArgs.QueryContextMenu;
                    e.QueryContextMenu2 = queryArgs.QueryContextMenu2;
                    e.QueryContextMenu3 = queryArgs.QueryContextMenu3;
                }

                // Build custom command list

                IFileSystemInfoExA[] items = new List<IFileSystemInfoExA>(_lookupList.Keys).ToArray();
                bool customMenuOnly;
                string[] disabledItems;

                _customCommandList = CustomCommandProviderLibrary.QueryCustomCommand(
                    items,
                    out customMenuOnly, out disabledItems);

                // ?? turns a null grayed list into an empty one before the disabled names are
                // appended. For example, grayed {"copy"} plus disabled {"cut"} gives
                // {"copy","cut"}.
                List<string> grayedItems = new List<string>(e.GrayedItems ?? new string[0]);
                grayedItems.AddRange(disabledItems);
                e.GrayedItems = grayedItems.ToArray();

                if (customMenuOnly)
                {
                    e.QueryContextMenu = false;
                    e.QueryContextMenu2 = false;
                    e.QueryContextMenu3 = false;
                }

                if (_customCommandList.Length > 0)
                {
                    List<string> extraMenuItems = new List<string>(e.ExtraMenuItems);
                    // Only commands carrying the ctContextMenu bit are added, by caption. A
                    // command built without an explicit type has that bit; one typed ctToolbar
                    // alone does not.
                    foreach (CustomCommandExA cmd in _customCommandList)
                        if ((cmd.CommandType & CustomCommandType.ctContextMenu) != 0)
                            extraMenuItems.Add(cmd.Caption);
                    e.ExtraMenuItems = extraMenuItems.ToArray();
                }
            };

            // When the hovered command matches a custom caption, the hover info is replaced with
            // that command's Hint. Otherwise the wrapper's info passes through unchanged.
            _wrapper.OnMouseHover += delegate(object s, MouseHoverEventArgs e)
            {
                if (OnMouseHover != null)
                {
                    if (e.Command != "")
                        foreach (CustomCommandExA cmd in _customCommandList)
                            if (e.Command == cmd.Caption)
                            {
                                OnMouseHover(this, new MouseHoverEventArgs(e.Command, cmd.Hint, e.CmdID));
                                return;
                            }
                    OnMouseHover(this, new MouseHoverEventArgs(e.Command, e.Info, e.CmdID));
                }
            };

            _wrapper.OnBeforePopup += delegate(object s, BeforePopupEventArgs e)
            {
                if (OnBeforePopup != null)
                    OnBeforePopup(this, e);
            };

            _wrapper.OnBeforeInvokeCommand += delegate(object s, InvokeCommandEventArgs e)
            {
                // Starts from true whatever the incoming value. The subscriber, the custom delete
                // and the name check below can each turn it off, and each later step runs only
                // while it is still true.
                e.ContinueInvoke = true;

                if (e.ContinueInvoke && OnBeforeInvokeCommand != null)
                {
                    var list = new List<IFileSystemInfoExA>(_lookupList.Keys);
                    var invokeArgs = new InvokeCommandEventArgsExA(e.Command, e.Info, e.CmdID, list.ToArray());
                    OnBeforeInvokeCommand(this, invokeArgs);
                    e.ContinueInvoke = invokeArgs.ContinueInvoke;
                }

                if (e.ContinueInvoke)
                {
                    switch (e.Command)
                    {
                        case "delete":

                            // Delete is taken over when at least one selected item is an
                            // IVirtualFileSystemInfoExA or a WrapFileSystemInfoExA. In that case
                            // every item in the selection goes through the dialog and info.Delete,
                            // not only those items.
                            bool supportedItem = false;
                            foreach (IFileSystemInfoExA item in _lookupList.Keys) // System support
                                if ((item is IVirtualFileSystemInfoExA) || (item is WrapFileSystemInfoExA))
                                    supportedItem = true;
                            if (supportedItem)
                            {
                                // The dialog receives the item count, for example 3 for three
                                // selected items. Declining it deletes nothing.
                                if (COFETools.CustomDeleteDialog(_lookupList.Count))
                                {
                                    foreach (IFileSystemInfoExA info in _lookupList.Keys)
                                    {
                                        try
                                        {
                                            info.Delete();
                                        }
                                        catch 
                                        {
                                            // A failing item is reported and the loop moves on to
                                            // the remaining items.
                                            MessageBox.Show("Error when deleting " + info.ParseName);
                                        }
                                    }
                                }
                                // Cleared whether or not the user confirmed, so the invoke stops
                                // once this path is taken.
                                e.ContinueInvoke = false;
                            }
                            break;
                        default:
                            break;
                    }
                }

                //System support
                if (e.ContinueInvoke)
                {
                    // Reads ParseName for rename and FullName for any other command on each item.
                    // If any read throws, the command is cancelled and an attached debugger
                    // breaks.
                    try
                    {
                        foreach (IFileSystemInfoExA info in _lookupList.Keys)
                            switch (e.Command)
                            {
                                case "rename": // Invoke with ParseName only
                                    string parseName = info.ParseName;
                                    break;
                                default: // Invoke with FullName only
                                    string fullName = info.FullName;
                                    break;
                            }
                    }
                    catch (Exception)
                    {
                        if (Debugger.IsAttached)
                            Debugger.Break();
                        e.ContinueInvoke = false;
                    }
                }

            };
        }

        /// <summary>
        /// Follows wrappers down to a FileSystemInfoEx. IFileBasedFS items resolve through RootFile
        /// and WrapFileSystemInfoExA items through embeddedItem, repeating until a
        /// WrapFileSystemInfoEx yields its embeddedItem. Any other item type fails the cast with
        /// InvalidCastException.
        /// </summary>
        FileSystemInfoEx getEmbeddedItem(IFileSystemInfoExA item)
        {
            if (item is IFileBasedFS)
                return getEmbeddedItem(((IFileBasedFS)item).RootFile);
            else if (item is WrapFileSystemInfoEx)
                return ((WrapFileSystemInfoEx)item).embeddedItem;
            else
                return getEmbeddedItem(((WrapFileSystemInfoExA)item).embeddedItem);
        }

        /// <summary>
        /// Returns the wrapper's chosen command name. It returns null instead when a custom command
        /// ran, when a virtual item's embedded entry does not exist after refreshing, or when the
        /// wrapper itself returned null.
        /// </summary>
        public virtual string Popup(IFileSystemInfoExA[] items, Point pt)
        {
            List<FileSystemInfoEx> list = new List<FileSystemInfoEx>();
            _lookupList.Clear();
            FileSystemInfoEx info;
            foreach (IFileSystemInfoExA item in items)
            {
                info = getEmbeddedItem(item);
                // Repeated items are dropped here, so the wrapper gets each item once, while a
                // custom command's action still receives the original items array, repeats
                // included.
                if (!_lookupList.ContainsKey(item))
                {
                    _lookupList.Add(item, info);
                    list.Add(info);
                }
            }
            foreach (IFileSystemInfoExA item in _lookupList.Keys)
                if (item is IVirtualFileSystemInfoExA)
                {
                    // After the temporary item is created, both the item and its embedded
                    // FileSystemInfoEx are refreshed so that Exists reflects the new state.
                    COFETools.CreateTemporaryItem(item as IVirtualFileSystemInfoExA);
                    item.Refresh();
                    _lookupList[item].Refresh();
                    // If the embedded entry still does not exist, the popup is abandoned before
                    // the menu is shown.
                    if (!_lookupList[item].Exists)
                    {
                        if (Debugger.IsAttached)
                            Debugger.Break();
                        return null;
                    }
                }
            try
            {
                string result = _wrapper.Popup(list.ToArray(), pt);
                // Matching is by caption in list order, so the first command with that caption
                // wins. A command without an action only shows its caption in a message box.
                if (result != null)
                    foreach (CustomCommandExA cmd in _customCommandList)
                        if (result == cmd.Caption)
                        {
                            if (cmd.ExecuteAction != null)
                                cmd.ExecuteAction(items);
                            else
                                MessageBox.Show(result);
                            // Null tells the caller that the choice has already been handled here.
                            return null;
                        }
                return result;
            }
            finally
            {
                // Runs even if the wrapper or an action throws, so the selection does not outlast
                // the popup.
                _lookupList.Clear();
            }
        }
    }
}
