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

        public static SevenZipCustomCommandProvider Instance = new SevenZipCustomCommandProvider();
        public static IDirectoryInfoExA MyDocumentsDirectory = new DirectoryInfoExA(new DirectoryInfoEx(Environment.SpecialFolder.Personal));

        /// <summary>
        /// Classifies the selection; redirect directories are skipped entirely and set no flag.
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
                // An item counts as inside an archive when its file-based root is a
                // SevenZipFileInfoExA.
                if (COFETools.IsFileBasedFS(item) && (item as IFileBasedFS).RootFile is SevenZipFileInfoExA
                    || item is SevenZipFileInfoExA || item is SevenZipDirectoryInfoExA)
                    hasSevenZipItems = true;
            }
        }

        static IDirectoryInfoExA getClosestNonVirtualParent(IFileSystemInfoExA item)
        {
            IDirectoryInfoExA par = item.Parent;
            while (par != null && par is VirtualFileSystemInfoExA) par = par.Parent;
            return par;
        }

        /// <summary>
        /// Builds the archive context menu; returns an empty list when any item is a link
        /// collection, or when items is empty.
        /// </summary>
        public CustomCommandExA[] QueryCustomCommand(IFileSystemInfoExA[] items, out bool customMenuOnly, out string[] disabledItems)
        {
            disabledItems = new string[0];
            customMenuOnly = false; 
            List<CustomCommandExA> ll = new List<CustomCommandExA>();            
            foreach (IFileSystemInfoExA item in items ?? new IFileSystemInfoExA[0])
                if ((item.COFEAttributes & COFEAttributes.LinkCollections) != 0) return ll.ToArray();
            if (items != null && items.Length > 0)
            {                               

                // s3, l7z and l7zPlugin are the three file-based filters, selected by which of the
                // boolean flags is set.
                IVirtualFileSystemInfoExA[] s3 = FileBasedCustomCommandProvider.filterList(items, true, false, false);
                IVirtualFileSystemInfoExA[] l7z = FileBasedCustomCommandProvider.filterList(items, false, true, false);
                IVirtualFileSystemInfoExA[] l7zPlugin = FileBasedCustomCommandProvider.filterList(items, false, false, true);

                IFileSystemInfoExA[] lNon7z = FileBasedCustomCommandProvider.filterNonFileBasedList(items);
                bool hasFolder = false;
                // A Desktop, WebFolder, Workstation or Special directory among the plain items
                // suppresses every command, including Password.
                foreach (IFileSystemInfoExA item in lNon7z)
                    if (!hasFolder && item is DirectoryInfoExA)
                        switch ((item as DirectoryInfoExA).DirectoryType)
                        {
                            case DirectoryInfoEx.DirectoryTypeEnum.Desktop:
                            case DirectoryInfoEx.DirectoryTypeEnum.WebFolder:
                            case DirectoryInfoEx.DirectoryTypeEnum.Workstation:
                            case DirectoryInfoEx.DirectoryTypeEnum.Special:
                                hasFolder = true;
                                break;                            
                        }
                if (!hasFolder)
                {

                    if (lNon7z.Length > 0)
                    {
                        ll.Add(SevenZipCommands.GetCommand(SevenZipCommandType.Compress, items));
                        ll.Add(SevenZipCommands.GetCommand(SevenZipCommandType.CustomCompress, items, CustomCompressType.SevenZip));
                        ll.Add(SevenZipCommands.GetCommand(SevenZipCommandType.CustomCompress, items, CustomCompressType.Zip));
                    }

                    // Extract, Test and Checkout appear only when some selected item is
                    // file-based; a separator divides them from the compress group when plain
                    // items are also selected.
                    if (s3.Length > 0 || l7z.Length > 0 || l7zPlugin.Length > 0)
                    {
                        if (lNon7z.Length > 0)
                        {
                            ll.Add(SevenZipCommands.GetCommand(SevenZipCommandType.Separator, items));
                        }

                        ll.Add(SevenZipCommands.GetCommand(SevenZipCommandType.Decompress, items));

                        // Extract-to-folder targets are offered only when every file-based item is
                        // in the s3 group.
                        if (l7z.Length == 0 && l7zPlugin.Length == 0)
                        {
                            // Walks up from the first item past its virtual parents; null when no
                            // other ancestor exists.
                            IDirectoryInfoExA closestParent = getClosestNonVirtualParent(items[0]);
                            if (closestParent != null)
                                ll.Add(SevenZipCommands.GetCommand(SevenZipCommandType.DecompressSpecialDir, items, closestParent));
                            // The cast assumes the single s3 entry is a SevenZipInfoExA; any other
                            // type gives null and throws.
                            if (s3.Length == 1 && (s3[0] as SevenZipInfoExA).RootFile is FileInfoExA)
                            {
                                string ext = System.IO.PathEx.GetExtension(s3[0].Name);
                                if (ext != "")
                                {
                                    // Only the suffix is removed: "a.zip.zip" becomes "a.zip".
                                    string destDirectory = PathEx.Combine(s3[0].Parent.ParseName, System.IO.Path.GetFileNameWithoutExtension(s3[0].Name));
                                    ll.Add(SevenZipCommands.GetCommand(SevenZipCommandType.DecompressSpecialDir, items, destDirectory));
                                }
                            }

                            ll.Add(SevenZipCommands.GetCommand(SevenZipCommandType.DecompressSpecialDir, items, MyDocumentsDirectory));
                        }
                        ll.Add(SevenZipCommands.GetCommand(SevenZipCommandType.Test, items));

                        ll.Add(SevenZipCommands.GetCommand(SevenZipCommandType.Checkout, items));
                    }                                         



                    
                    // Password is offered for one selected archive, or when more than one
                    // l7zPlugin entry is selected.
                    if ((items.Length == 1 && (s3.Length == 1 || l7z.Length == 1)) || l7zPlugin.Length > 1)
                        ll.Add(SevenZipCommands.GetCommand(SevenZipCommandType.Password, items));
                }
            }
            return ll.ToArray();
        }

        public NorvaVia.IO.COFE.Command.CustomCommandWork[] QueryCustomCommand(IWork work) { return new NorvaVia.IO.COFE.Command.CustomCommandWork[0]; }
    }
}
