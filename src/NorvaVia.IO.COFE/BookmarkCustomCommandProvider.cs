/*
 * Decides which bookmark commands to offer for a selection, judged only by the type of the first
 * selected item. Bookmark roots get New Folder, and bookmark folders get New Folder and Remove in
 * the main menu. Bookmark links get Open Directory and Remove in the context menu. Any of these
 * matches sets customMenuOnly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Imaging;
using System.IO.Tools;

namespace NorvaVia.IO.COFE {
    class BookmarkCustomCommandProvider : ICustomCommandProviderExA {
        public CustomCommandExA[] QueryCustomCommand(IFileSystemInfoExA[] items, out bool customMenuOnly, out string[] disabledItems) {
            // These defaults stand for null, empty or non-bookmark selections: nothing disabled,
            // customMenuOnly false and an empty array returned.
            disabledItems = new string[0];
            customMenuOnly = false;
            List<CustomCommandExA> commands = new List<CustomCommandExA>();

            if (items != null && items.Length > 0) {
                if (items[0] is BookmarkInfoExA) {
                    customMenuOnly = true;
                    commands.Add(BookmarkCommands.getCommand(BookmarkCommandType.NewFolder, false));
                } else if (items[0] is BookmarkDirectoryInfoExA) {
                    customMenuOnly = true;
                    commands.Add(BookmarkCommands.getCommand(BookmarkCommandType.NewFolder, false));
                    commands.Add(BookmarkCommands.getCommand(BookmarkCommandType.Remove, false));
                } else if (items[0] is BookmarkLinkInfoExA) {
                    customMenuOnly = true;
                    commands.Add(BookmarkCommands.getCommand(BookmarkCommandType.OpenDirectory, true));
                    commands.Add(BookmarkCommands.getCommand(BookmarkCommandType.Remove, true));
                }
            }

            return commands.ToArray();
        }

        /// <summary>
        /// The work-based overload offers no commands and always returns an empty array.
        /// </summary>
        public Command.CustomCommandWork[] QueryCustomCommand(IWork work) {
            return new Command.CustomCommandWork[]{ };
        }

        /// <summary>
        /// One shared provider instance, created by the static field initializer.
        /// </summary>
        public static BookmarkCustomCommandProvider Instance = new BookmarkCustomCommandProvider();
    }
}
