/*
 * Describes a custom command that acts on selected IFileSystemInfoExA items: its icon, caption,
 * hint, action and where it appears. All of these are fixed at construction.
 */
using System;
using System.Drawing;

namespace NorvaVia.IO.COFE
{
    public class CustomCommandExA
    {
        public CustomCommandType CommandType { get; private set; }
        public Bitmap Icon { get; private set; }
        /// <summary>
        /// ContextMenuWrapperExA matches menu results and hover text back to a command by this
        /// caption, so two commands with the same caption resolve to the first one in its list.
        /// </summary>
        public string Caption { get; private set; }
        public string Hint { get; private set; }
        public Action<IFileSystemInfoExA[]> ExecuteAction { get; private set; }

        /// <summary>
        /// With no explicit type, the command gets both the ctToolbar and ctContextMenu bits, so it
        /// shows on the toolbar and in the context menu.
        /// </summary>
        public CustomCommandExA(Bitmap icon, string caption, string hint, Action<IFileSystemInfoExA[]> executeAction)
        {
            CommandType = CustomCommandType.ctToolbar | CustomCommandType.ctContextMenu;
            Icon = icon; Caption = caption;
            Hint = hint; ExecuteAction = executeAction;
        }
        /// <summary>
        /// Takes the icon, caption and hint from a CommandInfo and keeps the same default
        /// placement.
        /// </summary>
        public CustomCommandExA(NorvaVia.IO.COFE.Command.CommandInfo commandInfo, Action<IFileSystemInfoExA[]> executeAction)
            : this(commandInfo.GetIcon(), commandInfo.Caption, commandInfo.Hint, executeAction)
        {
        }
        public CustomCommandExA(Bitmap icon, string caption, string hint, Action<IFileSystemInfoExA[]> executeAction, CustomCommandType commandType)
        {
            CommandType = commandType;
            Icon = icon; Caption = caption;
            Hint = hint; ExecuteAction = executeAction;
        }
    }
}
