/*
 * Builds the menu commands for bookmark entries: removing them, opening a link's folder in
 * Explorer, and making a new folder. Each command pairs a localized caption and hint with a static
 * handler that receives the selected items. Only the handlers decide which item types they act on.
 */
using System.IO;
using NorvaVia.IO.COFE.Command;
using NorvaVia.Translation;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Diagnostics;
namespace NorvaVia.IO.COFE
{
    public static class BookmarkCommands
    {
        public static CustomCommandExA getCommand(BookmarkCommandType type, bool contextMenuOnly)
        {
            // A context-menu-only command is limited to single items; otherwise it also accepts
            // multiple selections.
            CustomCommandType commandType = (contextMenuOnly) ? CustomCommandType.ctSingleItem :
                CustomCommandType.ctSingleItem
                | CustomCommandType.ctMultipleItems;
            switch (type)
            {
                case BookmarkCommandType.Remove: return new CustomCommandExA(
                                        null,
                                           Texts.strBookmarksOperations + "\\" +
                                           Texts.strRemove,
                                           Texts.strRemoveBookmarkHint,
                                           RemoveBookmark,
                                        commandType);
                case BookmarkCommandType.OpenDirectory: return new CustomCommandExA(
                                         null,
                                           Texts.strBookmarksOperations + "\\" +
                                           Texts.strOpenInExplorer,
                                           Texts.strOpenInExplorerHiint,
                                           OpenDirectory,
                                         commandType);
                case BookmarkCommandType.NewFolder: return new CustomCommandExA(
                                         null,
                                           Texts.strBookmarksOperations + "\\" +
                                           Texts.strNewFolder,
                                           Texts.strNewFolderHint,
                                           NewFolder,
                                         commandType);
                // An unrecognized type yields null instead of a command.
                default: return null;
            }
        }
        private static void RemoveBookmark(IFileSystemInfoExA[] items)
        {
            foreach (var item in items)
            {
                // Only bookmark folders and links are deleted; any other selected item is skipped
                // silently.
                if (item is BookmarkDirectoryInfoExA || item is BookmarkLinkInfoExA)
                    item.Delete();
            }
        }

        private static void OpenDirectory(IFileSystemInfoExA[] items)
        {
            // Only the first item is used, and it must be a BookmarkLinkInfoExA. The parent folder
            // of the linked item is handed to the shell to open.
            Process.Start((items[0] as BookmarkLinkInfoExA).embeddedItem.Parent.FullName);
        }

        private static void NewFolder(IFileSystemInfoExA[] items)
        {
            var bookmarkDir = items[0] as BookmarkDirectoryInfoExA;
            // InputBox offers "Folder" as the default and returns an empty string on Cancel. In
            // that case the check below creates nothing.
            var inputPath = Interaction.InputBox(Texts.strEnterFolderName, Texts.strNewFolder, "Folder");
            if (!string.IsNullOrEmpty(inputPath))
                bookmarkDir.CreateDirectory(inputPath);
        }
    }
}
