/*
 * Builds the 7-Zip context-menu commands for a selection of file system entries.
 * QueryCustomCommand sorts the selection with the FileBasedCustomCommandProvider filters into
 * archives, folders inside archives, files inside archives and ordinary items. It then appends
 * compress, decompress, extract-to, test, checkout and password commands in a fixed order, with a
 * separator between the compress and decompress groups. A selection that holds a link-collection
 * item, or a desktop, web folder, workstation or special directory, gets no commands. The
 * work-based overload returns an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using NorvaVia.IO.COFE.Command;
using NorvaVia.IO.COFE.SevenZip.Command;
using NorvaVia.IO.COFE.Work;
using System.IO.Tools;

namespace NorvaVia.IO.COFE.SevenZip.Command
{
    /// <summary>
    /// Return list of filesystemplugin custom commands
    /// </summary>
    public class SevenZipCustomCommandProvider : ICustomCommandProviderExA
    {

        /// <summary>
        /// Shared instance; the class keeps no per-call state, so one instance serves every query.
        /// </summary>
        public static SevenZipCustomCommandProvider Instance = new SevenZipCustomCommandProvider();
        /// <summary>
        /// Resolved once when the type is initialised, from the Personal special folder; it is the
        /// last extract-to target offered.
        /// </summary>
        public static IDirectoryInfoExA MyDocumentsDirectory = new DirectoryInfoExA(new DirectoryInfoEx(Environment.SpecialFolder.Personal));

        /// <summary>
        /// Sorts each item into exactly one of four kinds and separately flags archive membership.
        /// Redirect directories are skipped entirely, so a selection of only redirects leaves every
        /// flag false.
        /// </summary>
        void detectItems(IFileSystemInfoExA[] items,
            out bool hasSevenZips,
            out bool hasFolders,
            out bool hasSpFolders,
            out bool hasFiles,
            out bool hasSevenZipItems)
        {
            hasSevenZips = false;
            hasFolders = false;
            hasFiles = false;
            hasSevenZipItems = false;
            hasSpFolders = false;

            foreach (IFileSystemInfoExA item in items)
            {
                if (item is RedirectDirectoryInfoExA) continue;
                if (item is SevenZipInfoExA || item is SevenZipDirectoryInfoExA)
                    hasSevenZips = true;
                else if (item is DirectoryInfoExA && (item as DirectoryInfoExA).DirectoryType == DirectoryInfoEx.DirectoryTypeEnum.Directory)
                    hasFolders = true;
                else if (item is IDirectoryInfoExA)
                    hasSpFolders = true;
                
                else hasFiles = true;
                // && binds tighter than ||, so a file-based item counts only when its RootFile is
                // a SevenZipFileInfoExA, while 7-Zip files and directories count directly.
                if (COFETools.IsFileBasedFS(item) && (item as IFileBasedFS).RootFile is SevenZipFileInfoExA
                    || item is SevenZipFileInfoExA || item is SevenZipDirectoryInfoExA)
                    hasSevenZipItems = true;
            }
        }

        static IDirectoryInfoExA getClosestNonVirtualParent(IFileSystemInfoExA item)
        {
            // Starts at the direct parent, so the item itself is never returned even if it is
            // non-virtual.
            IDirectoryInfoExA parent = item.Parent;
            while (parent != null && parent is VirtualFileSystemInfoExA) parent = parent.Parent;
            return parent;
        }

        /// <summary>
        /// On every return path disabledItems is an empty array and customMenuOnly is false.
        /// </summary>
        public CustomCommandExA[] QueryCustomCommand(IFileSystemInfoExA[] items, out bool customMenuOnly, out string[] disabledItems)
        {
            disabledItems = new string[0];
            customMenuOnly = false; 
            List<CustomCommandExA> commands = new List<CustomCommandExA>();            
            // A null selection skips this loop; any item with the LinkCollections bit ends the
            // query with no commands before other checks run.
            foreach (IFileSystemInfoExA item in items ?? new IFileSystemInfoExA[0])
                if ((item.COFEAttributes & COFEAttributes.LinkCollections) != 0) return commands.ToArray();
            if (items != null && items.Length > 0)
            {                               

                // archives, foldersInArchives and filesInArchives are the three file-based filters,
                // selected by which of the boolean flags is set.
                IVirtualFileSystemInfoExA[] archives = FileBasedCustomCommandProvider.filterList(items, true, false, false);
                IVirtualFileSystemInfoExA[] foldersInArchives = FileBasedCustomCommandProvider.filterList(items, false, true, false);
                IVirtualFileSystemInfoExA[] filesInArchives = FileBasedCustomCommandProvider.filterList(items, false, false, true);

                // Items not backed by a file-based file system; the compress commands depend on
                // these being present.
                IFileSystemInfoExA[] nonArchiveItems = FileBasedCustomCommandProvider.filterNonFileBasedList(items);
                bool hasSpecialDirectory = false;
                // After the first special directory is found, later items are still visited, but
                // the flag check skips the switch.
                foreach (IFileSystemInfoExA item in nonArchiveItems)
                    if (!hasSpecialDirectory && item is DirectoryInfoExA)
                        switch ((item as DirectoryInfoExA).DirectoryType)
                        {
                            case DirectoryInfoEx.DirectoryTypeEnum.Desktop:
                            case DirectoryInfoEx.DirectoryTypeEnum.WebFolder:
                            case DirectoryInfoEx.DirectoryTypeEnum.Workstation:
                            case DirectoryInfoEx.DirectoryTypeEnum.Special:
                                hasSpecialDirectory = true;
                                break;                            
                        }
                // Any special directory in the selection suppresses every command, archive items
                // included.
                if (!hasSpecialDirectory)
                {

                    if (nonArchiveItems.Length > 0)
                    {
                        // The commands receive the whole selection, not only nonArchiveItems, so a
                        // mixed selection compresses archive items too.
                        commands.Add(SevenZipCommands.GetCommand(SevenZipCommandType.Compress, items));
                        commands.Add(SevenZipCommands.GetCommand(SevenZipCommandType.CustomCompress, items, CustomCompressType.SevenZip));
                        commands.Add(SevenZipCommands.GetCommand(SevenZipCommandType.CustomCompress, items, CustomCompressType.Zip));
                    }

                    if (archives.Length > 0 || foldersInArchives.Length > 0 || filesInArchives.Length > 0)
                    {
                        // The separator appears only when both the compress group and the
                        // decompress group are present.
                        if (nonArchiveItems.Length > 0)
                        {
                            commands.Add(SevenZipCommands.GetCommand(SevenZipCommandType.Separator, items));
                        }

                        commands.Add(SevenZipCommands.GetCommand(SevenZipCommandType.Decompress, items));

                        // Extract-to-folder targets are offered only when every file-based item is
                        // an archive itself.
                        if (foldersInArchives.Length == 0 && filesInArchives.Length == 0)
                        {
                            // Walks up from the first item past its virtual parents; null when no
                            // other ancestor exists.
                            IDirectoryInfoExA closestParent = getClosestNonVirtualParent(items[0]);
                            // No parent-folder target is added when the first item has no
                            // non-virtual ancestor.
                            if (closestParent != null)
                                commands.Add(SevenZipCommands.GetCommand(SevenZipCommandType.DecompressSpecialDir, items, closestParent));
                            // The cast assumes the single archive is a SevenZipInfoExA; any other
                            // type gives null and throws.
                            if (archives.Length == 1 && (archives[0] as SevenZipInfoExA).RootFile is FileInfoExA)
                            {
                                string ext = System.IO.PathEx.GetExtension(archives[0].Name);
                                // An archive without an extension gets no named folder, because
                                // stripping the extension would produce its own name. For example,
                                // "backup.7z" in "C:\data" yields the target "C:\data\backup".
                                if (ext != "")
                                {
                                    // Only the suffix is removed: "a.zip.zip" becomes "a.zip".
                                    string destDirectory = PathEx.Combine(archives[0].Parent.ParseName, System.IO.Path.GetFileNameWithoutExtension(archives[0].Name));
                                    commands.Add(SevenZipCommands.GetCommand(SevenZipCommandType.DecompressSpecialDir, items, destDirectory));
                                }
                            }

                            commands.Add(SevenZipCommands.GetCommand(SevenZipCommandType.DecompressSpecialDir, items, MyDocumentsDirectory));
                        }
                        // Test and Checkout are added for any archive-related selection, including
                        // folders and files inside archives.
                        commands.Add(SevenZipCommands.GetCommand(SevenZipCommandType.Test, items));

                        commands.Add(SevenZipCommands.GetCommand(SevenZipCommandType.Checkout, items));
                    }                                         



                    
                    // Password is offered for one selected archive, or when more than one
                    // file inside an archive is selected.
                    if ((items.Length == 1 && (archives.Length == 1 || foldersInArchives.Length == 1)) || filesInArchives.Length > 1)
                        commands.Add(SevenZipCommands.GetCommand(SevenZipCommandType.Password, items));
                }
            }
            // Commands come out in insertion order: compress group, separator, decompress and
            // extract-to targets, test, checkout, password.
            return commands.ToArray();
        }

        /// <summary>
        /// The work-based overload never contributes commands.
        /// </summary>
        public NorvaVia.IO.COFE.Command.CustomCommandWork[] QueryCustomCommand(IWork work) { return new NorvaVia.IO.COFE.Command.CustomCommandWork[0]; }
    }
}
