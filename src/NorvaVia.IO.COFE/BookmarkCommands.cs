/*
 * Builds the menu commands for bookmarks and the handlers they run. getCommand picks a header, a
 * hint and a handler for a BookmarkCommandType. Its flag places the command in the context menu or
 * the main menu. Each handler receives the selected items array when the command is invoked.
 */
using System;
using NorvaVia.Translation;
using System.Diagnostics;

namespace NorvaVia.IO.COFE {
    public enum BookmarkCommandType {
        Remove,
        OpenDirectory,
        NewFolder
    }
    public static class BookmarkCommands {
        /// <summary>
        /// Each header joins the operations group text and the item text with a backslash, as
        /// "{group}\{remove text}". A type value outside the three cases returns null.
        /// </summary>
        public static CustomCommandExA getCommand(BookmarkCommandType type, bool contextMenuOnly) {
            CustomCommandType customType = contextMenuOnly ? CustomCommandType.SelectionItemsContextMenu : CustomCommandType.SelectionItemsMainMenu;
            switch (type) {
                case BookmarkCommandType.Remove:
                    return new CustomCommandExA(null, String.Format(@"{0}\{1}", Texts.strBookmarksOperations, Texts.strRemove), Texts.strRemoveBookmarkHint, new Action<IFileSystemInfoExA[]>(RemoveBookmark), customType);
                case BookmarkCommandType.OpenDirectory:
                    return new CustomCommandExA(null, String.Format(@"{0}\{1}", Texts.strBookmarksOperations, Texts.strOpenInExplorer), Texts.strOpenInExplorerHiint, new Action<IFileSystemInfoExA[]>(OpenDirectory), customType);

                case BookmarkCommandType.NewFolder:
                    return new CustomCommandExA(null, String.Format(@"{0}\{1}", Texts.strBookmarksOperations, Texts.strNewFolder), Texts.strNewFolderHint, new Action<IFileSystemInfoExA[]>(NewFolder), customType);
            }
            return null;
        }

        /// <summary>
        /// Items that are neither bookmark folders nor bookmark links are passed over, so a mixed
        /// selection deletes only the bookmark entries.
        /// </summary>
        private static void RemoveBookmark(IFileSystemInfoExA[] items) {
            foreach (IFileSystemInfoExA item in items)
                if (item is BookmarkDirectoryInfoExA || item is BookmarkLinkInfoExA) 
                    item.Delete();
        }

        private static void OpenDirectory(IFileSystemInfoExA[] items) {
            // Only the first selected item is used, and the shell opens the folder that contains
            // that link's embedded item.
            Process.Start((items[0] as BookmarkLinkInfoExA).embeddedItem.Parent.FullName);
        }

        private static void NewFolder(IFileSystemInfoExA[] items) {
            // Only the first selected item is used as the parent of the new folder.
            BookmarkDirectoryInfoExA folder = items[0] as BookmarkDirectoryInfoExA;
            // The input box returns an empty string on cancel, and an empty or cancelled entry
            // creates nothing.
            string name = Microsoft.VisualBasic.Interaction.InputBox(Texts.strEnterFolderName, Texts.strNewFolder, "Folder", -1, -1);
            if (!String.IsNullOrEmpty(name))
                folder.CreateDirectory(name);
        }
    }
}
