using System;
using System.IO;
using System.IO.Tools;
using NorvaVia.IO.COFE.Command;

namespace NorvaVia.IO.COFE
{
    using Texts = NorvaVia.Translation.Texts;
    /// <summary>
    /// The Cake3 archive commands of ArchiveCustomCommandProvider, built as SevenZipCommands builds
    /// its own: each runs its job as a work (compress: a copy into the archive; extract and checkout:
    /// a move out of it; test: the "test" custom work).
    /// </summary>
    public static class ArchiveCommands
    {
        /// <summary>filterIdxZip and filterIdx7z follow the order of the pairs in this filter.</summary>
        public static string strSaveFilter = "Zip Archives|*.zip|7z Archives|*.7z|All Archives|*.zip;*.7z";
        public static int filterIdxZip = 0, filterIdx7z = 1;

        private class ArchiveCommandInfo
        {
            public ArchiveCommandType Command { get; set; }
            public string Icon { get; set; }
            public string Caption { get; set; }
            public string Hint { get; set; }
        }

        /// <summary>
        /// In Caption, {0} is the operation text and each backslash starts a submenu level; "---" is
        /// a separator. Only CustomCompress and DecompressSpecialDir use {1}.
        /// </summary>
        private static ArchiveCommandInfo[] CommandInfos
        {
            get
            {
                return new ArchiveCommandInfo[] {
                    new ArchiveCommandInfo() { Command = ArchiveCommandType.Compress, Icon = "folder_add.png",
                        Caption = "{0}\\" + Texts.strAddTo + "\\...", Hint = string.Format(Texts.strAddToHint, "...") },
                    new ArchiveCommandInfo() { Command = ArchiveCommandType.CustomCompress,
                        Caption = "{0}\\" + Texts.strAddTo + "\\{1}...", Hint = Texts.strAddToHint + "..." },
                    new ArchiveCommandInfo() { Command = ArchiveCommandType.Checkout, Caption = "{0}\\" + Texts.strCheckout, Hint = Texts.strCheckoutHint },
                    new ArchiveCommandInfo() { Command = ArchiveCommandType.Test, Caption = "{0}\\" + Texts.strTest, Hint = Texts.strTestHint },
                    new ArchiveCommandInfo() { Command = ArchiveCommandType.Decompress,
                        Caption = "{0}\\" + Texts.strExtract + "...", Hint = string.Format(Texts.strExtractHint, "...") },
                    new ArchiveCommandInfo() { Command = ArchiveCommandType.DecompressSpecialDir,
                        Caption = "{0}\\" + Texts.strExtractTo + "\\{1}", Hint = Texts.strExtractHint },
                    new ArchiveCommandInfo() { Command = ArchiveCommandType.Separator, Caption = "{0}\\---", Hint = "" }
                };
            }
        }

        /// <summary>"Zip Operations" when the selection is inside one archive, else "Archive Operations".</summary>
        static string getOperationText(IFileSystemInfoExA[] items, string mask)
        {
            string description = Texts.strArchive;
            IVirtualFileSystemInfoExA[] archives = CAKETools.filterArchiveList(items, true, false, false);
            IVirtualFileSystemInfoExA[] archiveItems = CAKETools.filterArchiveList(items, true, true, true);
            if (archives.Length <= 1 && archiveItems.Length > 0 && CAKETools.filterNonArchiveList(items).Length == 0)
                description = PathEx.GetExtension(CAKETools.getArchiveRoot(archiveItems[0]).Name).TrimStart('.');
            description = description == "" ? Texts.strArchive : Char.ToUpper(description[0]) + description.Substring(1);
            return string.Format(mask, description);
        }

        /// <summary>
        /// Null when no entry matches the type. For CustomCompress, param is a CustomCompressType or
        /// an archive path; for DecompressSpecialDir, an IDirectoryInfoExA or a folder path; anything
        /// else throws ArgumentException.
        /// </summary>
        public static CustomCommandExA GetCommand(ArchiveCommandType type, IFileSystemInfoExA[] items, object param)
        {
            string operation = getOperationText(items, Texts.strOperationMask);
            foreach (ArchiveCommandInfo info in CommandInfos)
                if (info.Command == type)
                {
                    Action<IFileSystemInfoExA[]> action = a => DoWork(type, items, param);
                    switch (type)
                    {
                        case ArchiveCommandType.CustomCompress:
                            if (!(param is CustomCompressType) && !(param is string))
                                throw new ArgumentException("Invalid argument for Compress command.");
                            string typeName = !(param is CustomCompressType) ? (string)param : (CustomCompressType)param == CustomCompressType.Zip ? "Zip" : "7z";
                            return new CustomCommandExA(new CommandInfo(string.Format(info.Caption, operation, typeName), string.Format(info.Hint, typeName), info.Icon), action);
                        case ArchiveCommandType.DecompressSpecialDir:
                            // Backslash separates menu levels in Caption, so the path's backslashes become slashes.
                            if (param is IDirectoryInfoExA)
                                return new CustomCommandExA(new CommandInfo(string.Format(info.Caption, operation, (param as IDirectoryInfoExA).ParseName.Replace("\\", "/")),
                                    string.Format(info.Hint, (param as IDirectoryInfoExA).Name), info.Icon), action);
                            if (param is string)
                                return new CustomCommandExA(new CommandInfo(string.Format(info.Caption, operation, (param as string).Replace("\\", "/")),
                                    string.Format(info.Hint, PathEx.GetFileName(param as string)), info.Icon), action);
                            throw new ArgumentException("param not IDirectoryInfoExA/String");
                        default:
                            return new CustomCommandExA(new CommandInfo(string.Format(info.Caption, operation), info.Hint, info.Icon), action);
                    }
                }
            return null;
        }

        public static CustomCommandExA GetCommand(ArchiveCommandType type, IFileSystemInfoExA[] items)
        { return GetCommand(type, items, null); }

        #region Works
        /// <summary>
        /// Adds into the archive at destArchivePath: an existing one must parse to an archive, a
        /// missing one is created in its parent folder, its type by extension.
        /// </summary>
        private static void DoAddWork(IFileSystemInfoExA[] items, string destArchivePath)
        {
            ArchiveInfoExA archive;
            if (DirectoryExA.Exists(destArchivePath) || FileExA.Exists(destArchivePath))
                archive = FileSystemInfoExA.FromStringParse(destArchivePath) as ArchiveInfoExA;
            else
            {
                IDirectoryInfoExA parent = FileSystemInfoExA.FromStringParse(PathEx.GetDirectoryName(destArchivePath)) as IDirectoryInfoExA;
                if (parent == null)
                    throw new FileNotFoundException(PathEx.GetDirectoryName(destArchivePath));
                archive = parent.CreateVirtualDirectory(PathEx.GetFileName(destArchivePath), PathEx.GetExtension(destArchivePath).Replace(".", "")) as ArchiveInfoExA;
                if (archive == null)
                    throw new Exception("Error when constructing Archive.");
            }
            if (archive == null)
                throw new ArgumentException(string.Format("Input path {0} is not an Archive", destArchivePath));
            WorkSpawner.Start(WorkSpawnerExA.SpawnCopyWork(items, archive, true));
        }

        /// <summary>
        /// Asks where to save, suggesting the single item's name, or the items' folder name, with
        /// the extension; a cancelled dialog adds nothing.
        /// </summary>
        private static void DoAddWork(string defaultExt, IFileSystemInfoExA[] items)
        {
            string defaultFilename = items.Length == 0 ? "" : items.Length == 1 ? PathEx.ChangeExtension(items[0].ParseName, defaultExt) :
                PathEx.Combine(items[0].Parent.ParseName, PathEx.ChangeExtension(items[0].Parent.Name, defaultExt));
            string filename = DialogFactoryLibrary.PromptSaveFile(defaultExt, strSaveFilter, defaultExt == ".7z" ? filterIdx7z : filterIdxZip,
                Texts.strAddTo, defaultFilename);
            if (filename != null)
                DoAddWork(items, filename);
        }

        /// <summary>Extraction runs as a copy work out of the archive; completeWork (if any) is called when it ends.</summary>
        private static void DoExtractWork(IDirectoryInfoExA dest, IFileSystemInfoExA[] items, Action<int> completeWork)
        {
            int id = WorkSpawnerExA.SpawnCopyWork(items, dest, true);
            if (completeWork != null)
                WorkSpawner.Works[id].WorkFinished += (o, e) => completeWork(id);
            WorkSpawner.Start(id);
        }

        /// <summary>Extracts into the folder dest, created when missing (its parent must exist).</summary>
        private static void DoExtractWork(string dest, IFileSystemInfoExA[] items)
        {
            IDirectoryInfoExA destDir;
            if (!DirectoryExA.Exists(dest))
            {
                IDirectoryInfoExA parent = FileSystemInfoExA.FromStringParse(PathEx.GetDirectoryName(dest)) as IDirectoryInfoExA;
                if (parent == null)
                    throw new ArgumentException(string.Format("Parent directory {0} not exists", PathEx.GetDirectoryName(dest)));
                destDir = parent.CreateDirectory(PathEx.GetFileName(dest));
            }
            else destDir = FileSystemInfoExA.FromStringParse(dest) as IDirectoryInfoExA;
            DoExtractWork(destDir, items, null);
        }

        /// <summary>Asks where to extract, suggesting the nearest folder on disk above the first item (else the Desktop).</summary>
        private static void DoExtractWork(IFileSystemInfoExA[] items)
        {
            IDirectoryInfoExA parent = items[0].Parent;
            while (parent != null && !(parent is DirectoryInfoExA))
                parent = parent.Parent;
            string folder = DialogFactoryLibrary.BrowseFolder("Please select where to extract to : ",
                (parent != null) ? parent.ParseName : DirectoryInfoExA.DesktopDirectory.ParseName);
            if (folder != null)
                DoExtractWork(FileSystemInfoExA.FromStringParse(folder) as IDirectoryInfoExA, items, null);
        }

        /// <summary>Performs the command's job; param is a string, an IDirectoryInfoExA or a CustomCompressType.</summary>
        public static void DoWork(ArchiveCommandType type, IFileSystemInfoExA[] items, object param)
        {
            switch (type)
            {
                case ArchiveCommandType.Decompress:
                    DoExtractWork(items); break;
                case ArchiveCommandType.DecompressSpecialDir:
                    if (items.Length > 0)
                    {
                        if (param is IDirectoryInfoExA)
                            DoExtractWork(param as IDirectoryInfoExA, items, null);
                        else if (param is string)
                            DoExtractWork(param as string, items);
                    }
                    break;
                case ArchiveCommandType.Checkout:
                    {
                        // Extracts into a new temporary folder, opened once the work succeeded.
                        string tempPath = COFETools.NewTempPath();
                        DoExtractWork(FileSystemInfoExA.FromStringParse(tempPath) as IDirectoryInfoExA, items, id =>
                        {
                            if (WorkSpawner.Works[id].WorkResult == WorkResultType.Successful)
                                System.Diagnostics.Process.Start(tempPath);
                        });
                        break;
                    }
                case ArchiveCommandType.Test:
                    WorkSpawner.Start(WorkSpawnerExA.SpawnCustomWork("test", items, true)); break;
                case ArchiveCommandType.Compress:
                    DoAddWork(".zip", items); break;
                case ArchiveCommandType.CustomCompress:
                    if (param is CustomCompressType)
                        DoAddWork((CustomCompressType)param == CustomCompressType.Zip ? ".zip" : ".7z", items);
                    else if (param is string)
                        DoAddWork(items, param as string);
                    break;
            }
        }
        #endregion
    }
}
