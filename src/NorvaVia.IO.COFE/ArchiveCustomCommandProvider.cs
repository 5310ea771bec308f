/*
 * Builds the archive context-menu commands for a selection of file system items.
 * QueryCustomCommand returns no commands if any item has the LinkCollections attribute. Otherwise
 * CAKETools filters split the selection into archive-related lists and a list of items outside
 * archives. Items outside archives bring compress commands, and archive-related items bring
 * decompress, test and checkout commands. A root, special, collection or virtual directory among
 * the items outside archives suppresses all commands. The work-based overload returns an empty
 * array.
 */
using System;
using System.IO;
using System.IO.Tools;
using System.Collections.Generic;
using NorvaVia.IO.COFE.Command;

namespace NorvaVia.IO.COFE
{
    public class ArchiveCustomCommandProvider: ICustomCommandProviderExA
    {
        /// <summary>
        /// Redirect directories are skipped and set no flag. Every other item sets one of the first
        /// four flags, in order of precedence: archive, plain Directory-type folder, other
        /// directory, file.
        /// </summary>
        void detectItems(IFileSystemInfoExA[] items, out bool hasArchives, out bool hasFolders, out bool hasSpFolders, out bool hasFiles, out bool hasArchiveItems)
        {
            hasArchives = false;
            hasFolders = false;
            hasFiles = false;
            hasArchiveItems = false;
            hasSpFolders = false;
            foreach (IFileSystemInfoExA item in items)
            {
                if (item is RedirectDirectoryInfoExA) continue;

                if (item is ArchiveInfoExA || item is ArchiveDirectoryInfoExA) hasArchives = true;
                else if (item is DirectoryInfoExA && ((item as DirectoryInfoExA).DirectoryType == DirectoryInfoEx.DirectoryTypeEnum.Directory )) hasFolders = true;
                else if (item is IDirectoryInfoExA ) hasSpFolders = true;
                else hasFiles = true;

                // && binds tighter than ||, so a file-based item counts only when its RootFile is
                // an archive file. hasArchiveItems is set alongside the category flag set above.
                if (COFETools.IsFileBasedFS(item) && (item as IFileBasedFS).RootFile is ArchiveFileInfoExA ||
                    item is ArchiveFileInfoExA ||
                    item is ArchiveDirectoryInfoExA) hasArchiveItems = true;
            }
        }

        /// <summary>
        /// Climbs parents past each VirtualFileSystemInfoExA to the first other one; it returns null
        /// when there is none.
        /// </summary>
        static IDirectoryInfoExA getClosestNonVirtualParent(IFileSystemInfoExA item)
        {
            IDirectoryInfoExA parent = item.Parent;
            while (parent != null && parent is VirtualFileSystemInfoExA) parent = parent.Parent;
            return parent;
        }

        #region ICustomCommandProvider Members

        /// <summary>
        /// Shared instance, created once when the type is initialised.
        /// </summary>
        public static ArchiveCustomCommandProvider Instance = new ArchiveCustomCommandProvider();

        /// <summary>
        /// disabledItems is always empty and customMenuOnly is always false. A null items array is
        /// treated as empty and yields an empty command array.
        /// </summary>
        public CustomCommandExA[] QueryCustomCommand(IFileSystemInfoExA[] items, out bool customMenuOnly, out string[] disabledItems)
        {
            disabledItems = new string[0];
            customMenuOnly = false;
            List<CustomCommandExA> cmd = new List<CustomCommandExA>();

            foreach (IFileSystemInfoExA item in items ?? new IFileSystemInfoExA[0])
            {
                // cmd is still empty here, so a single item with LinkCollections makes the whole
                // menu empty.
                if ((item.COFEAttributes & COFEAttributes.LinkCollections) != 0)
                    return cmd.ToArray();
            }
            bool hasSpecialDirectory;

            if (items != null && items.Length > 0)
            {
                // The lengths of these three lists decide whether decompression commands appear
                // and whether the extra target folders are offered.
                IVirtualFileSystemInfoExA[] openedArchives = CAKETools.filterArchiveList(items, true, false);
                IVirtualFileSystemInfoExA[] openedArchivesDescendants = CAKETools.filterArchiveList(items, false, true);
                IVirtualFileSystemInfoExA[] openedArchiveAndFolders = CAKETools.filterArchiveList(items, false, false, true);

                
                //Filter to see if the full filepath of all items are in archived files or any of directories except virtual
                IFileSystemInfoExA[] notcontained = CAKETools.filterNonArchiveList(items);

                hasSpecialDirectory = false;
                // Only DirectoryInfoExA items are checked, and the !hasSpecialDirectory guard
                // skips the switch once one match is found.
                foreach (IFileSystemInfoExA item in notcontained) if (!hasSpecialDirectory && item is DirectoryInfoExA)
                        switch ((item as DirectoryInfoExA).DirectoryType)
                        {
                            case DirectoryInfoEx.DirectoryTypeEnum.Root:
                            case DirectoryInfoEx.DirectoryTypeEnum.Special:
                            case DirectoryInfoEx.DirectoryTypeEnum.Collection:
                            case DirectoryInfoEx.DirectoryTypeEnum.Virtual:
                                hasSpecialDirectory = true;
                                break;

                        }

                // A special directory suppresses the decompress group as well as the compress
                // group.
                if (!hasSpecialDirectory)
                {
                    if (notcontained.Length > 0)
                    {
                        // The compress commands receive the full items array, not only the items
                        // outside archives.
                        cmd.Add(ArchiveCommands.GetCommand(ArchiveCommandType.Compress, items));
                        cmd.Add(ArchiveCommands.GetCommand(ArchiveCommandType.CustomCompress, items, CustomCompressType.SevenZip));
                        cmd.Add(ArchiveCommands.GetCommand(ArchiveCommandType.CustomCompress, items, CustomCompressType.Zip));
                    }
                    if (openedArchives.Length > 0 || openedArchivesDescendants.Length > 0  || openedArchiveAndFolders.Length > 0) //decompression can only be performed with archives & archivefiles
                    {
                        if (notcontained.Length > 0)
                        {
                            // The separator is added only when compress commands come before it.
                            cmd.Add(ArchiveCommands.GetCommand(ArchiveCommandType.Separator, items));
                        }
                        cmd.Add(ArchiveCommands.GetCommand(ArchiveCommandType.Decompress, items));

                        // The extra target folders are offered only when every archive-related
                        // item is in the opened-archives list.
                        if (openedArchivesDescendants.Length == 0 && openedArchiveAndFolders.Length == 0)
                        {
                            // Only the first item's parent is used, skipping virtual parents. If
                            // it resolves to null, no parent-folder command is added.
                            IDirectoryInfoExA parent = getClosestNonVirtualParent(items[0]);
                            if (parent != null) cmd.Add(ArchiveCommands.GetCommand(ArchiveCommandType.DecompressSpecialDir, items, parent));

                            //special case where if selection of 1 embedded is single archive, directly decompress into 
                            //current directory OR in a folder of archive name:
                            if (openedArchives.Length == 1 && (openedArchives[0] as ArchiveInfoExA).RootFile is FileInfoExA )
                            {
                                // Example: "data.zip" under a parent with parse name C:\Temp gives
                                // target C:\Temp\data. An archive without an extension gets no
                                // such command.
                                string ext = PathEx.GetExtension(openedArchives[0].Name);
                                if (ext != "")
                                {
                                    string folder = PathEx.Combine(openedArchives[0].Parent.ParseName , System.IO.Path.GetFileNameWithoutExtension(openedArchives[0].Name));
                                    cmd.Add(ArchiveCommands.GetCommand(ArchiveCommandType.DecompressSpecialDir, items, folder));
                                }
                            
                            }


                            // My Documents is always offered as a target within this branch.
                            cmd.Add(ArchiveCommands.GetCommand(ArchiveCommandType.DecompressSpecialDir, items, MyDocumentsDirectory));
                        }

                        // Test and checkout are added whenever decompress is.
                        cmd.Add(ArchiveCommands.GetCommand(ArchiveCommandType.Test, items));
                        cmd.Add(ArchiveCommands.GetCommand(ArchiveCommandType.Checkout, items));

                    }
                }
            }
            return cmd.ToArray();
        }

        public Command.CustomCommandWork[] QueryCustomCommand(IWork work)
        {
            return new Command.CustomCommandWork[0];
        }

        #endregion


        /// <summary>
        /// Built once from Environment.SpecialFolder.Personal and shared by every query.
        /// </summary>
        static public IDirectoryInfoExA MyDocumentsDirectory = new DirectoryInfoExA(
            new DirectoryInfoEx(Environment.SpecialFolder.Personal));

    }
}
