/*
 * Builds and runs the archive menu commands for a selection. GetCommand looks up a fixed table of
 * captions and hints by SevenZipCommandType, fills in the operation text and an optional
 * parameter, and pairs the result with an action that later calls DoWork with the same type, items
 * and parameter. DoWork dispatches to the compress, extract, test and password helpers. These
 * resolve paths or prompt the user through DialogFactoryLibrary, then spawn and start a work
 * through WorkSpawnerExA and WorkSpawner. The save-filter string and its two indexes are shared
 * with the save dialog.
 */
using System;

using NorvaVia.IO.COFE.Command;
using System.IO.Tools;
using System.IO;

namespace NorvaVia.IO.COFE.SevenZip.Command
{
    using Texts = NorvaVia.Translation.Texts;
    public static class SevenZipCommands
    {
        /// <summary>
        /// Three filter entries. filterIdxZip and filterIdx7z are positions in this list, so
        /// reordering the entries means updating both indexes.
        /// </summary>
        public static string strSaveFilter = "Zip SevenZips|*.zip|7z SevenZips|*.7z|All SevenZips|*.zip;*.7z";
        public static int filterIdxZip = 0, filterIdx7z = 1;

        /// <summary>
        /// One row of the command table. Its caption pattern uses {0} for the operation text and,
        /// in some rows, {1} for a name taken from the parameter.
        /// </summary>
        private class SevenZipCommandInfo
        {
            public bool CompressOp { get; set; }
            public string Icon { get; set; }
            public SevenZipCommandType Command { get; set; }
            public string Hint { get; set; }
            public string Caption { get; set; }
        }

        /// <summary>
        /// A fresh array is built on every read, so the Texts values are read at lookup time.
        /// Captions are backslash-separated segments headed by {0}, and only the Compress row sets
        /// an Icon; the other rows pass a null icon.
        /// </summary>
        private static SevenZipCommandInfo[] CommandInfos
        {
            get
            {
                {
                    return new SevenZipCommandInfo[] {
                        new SevenZipCommandInfo () {CompressOp = true,
                            Command = SevenZipCommandType.Compress,
                            Icon = "folder_add.png",
                            Caption = "{0}\\" + Texts.strAddTo + "\\...",
                            Hint = string.Format(Texts.strAddToHint, "...")
                            },
                        new SevenZipCommandInfo () {CompressOp = true,
                            Command = SevenZipCommandType.CustomCompress,
                            Caption = "{0}\\" + Texts.strAddTo + "\\{1}...",
                            Hint = Texts.strAddToHint + "...",
                            },
                        new SevenZipCommandInfo () {CompressOp = false,
                            Command = SevenZipCommandType.Checkout,
                            Caption = "{0}\\" + Texts.strCheckout,
                            Hint = Texts.strCheckoutHint
                            },
                        new SevenZipCommandInfo () {CompressOp = false,
                            Command = SevenZipCommandType.Test,
                            Caption = "{0}\\" + Texts.strTest,
                            Hint = Texts.strTestHint
                            },
                        new SevenZipCommandInfo () {CompressOp = false,
                            Command = SevenZipCommandType.Decompress,
                            Caption = "{0}\\" + Texts.strExtract + "...",
                            Hint = string.Format(Texts.strExtractHint, "...")
                            },
                        new SevenZipCommandInfo () {CompressOp = false,
                            Command = SevenZipCommandType.DecompressSpecialDir,
                            Caption = "{0}\\" + Texts.strExtractTo + "\\{1}",
                            Hint = Texts.strExtractHint
                            },
                        new SevenZipCommandInfo () {CompressOp = false,
                            Command = SevenZipCommandType.Separator,
                            Caption = "{0}\\---",
                            Hint = ""
                            },
                        new SevenZipCommandInfo () {CompressOp = false,
                            Command = SevenZipCommandType.CompressSeparator,
                            Caption = "{0}\\" + Texts.strAddTo + "\\---",
                            Hint = ""
                            },
                        new SevenZipCommandInfo () {CompressOp = false,
                            Command = SevenZipCommandType.DecompressSeparator,
                            Caption = "{0}\\" + Texts.strExtractTo + "\\---",
                            Hint = ""
                            },
                        new SevenZipCommandInfo () {CompressOp = false,
                            Command = SevenZipCommandType.Password,
                            Caption = "{0}\\Password...",
                            Hint = ""
                            }
                    };
                }
            }
        }

        /// <summary>
        /// The returned action ignores its own argument and works on the items and param captured
        /// when it was created, so the command always acts on the selection it was built for.
        /// </summary>
        private static Action<IFileSystemInfoExA[]> getAction(SevenZipCommandType type, IFileSystemInfoExA[] items, object param)
        {
            return (IFileSystemInfoExA[] a) =>
            {
                DoWork(type, items, param);
            };
        }


        /// <summary>
        /// For example, a selection of two archives gives vfiles.Length 2, so the generic
        /// Texts.strArchive word is used instead of an extension.
        /// </summary>
        public static string getOperationText(IFileSystemInfoExA[] items, string mask)
        {
            string description = Texts.strArchive;
            IVirtualFileSystemInfoExA[] vfiles = NorvaVia.IO.COFE.Command.FileBasedCustomCommandProvider.filterList(items, true, false, false);
            IVirtualFileSystemInfoExA[] vitems = NorvaVia.IO.COFE.Command.FileBasedCustomCommandProvider.filterList(items, true, true, true);
            IFileSystemInfoExA[] regularFiles = NorvaVia.IO.COFE.Command.FileBasedCustomCommandProvider.filterNonFileBasedList(items);
            if ((vfiles.Length <= 1) && (vitems.Length > 0) && (regularFiles.Length == 0))
                description = PathEx.GetExtension(COFETools.getDirectoryRoot(vitems[0], true).Name).TrimStart('.');
            description = description == "" ? Texts.strArchive : Char.ToUpper(description[0]) + description.Substring(1);
            return string.Format(mask, description);
        }

        public static CustomCommandExA GetCommand(SevenZipCommandType type, IFileSystemInfoExA[] items, object param)
        {
            // Computed before the lookup, so it runs even when type has no row and null is
            // returned.
            string operation = getOperationText(items, Texts.strOperationMask);
            // Linear scan of the table; the first row whose Command equals type is used.
            foreach (SevenZipCommandInfo info in CommandInfos)
                if (info.Command == type)
                {
                    Action<IFileSystemInfoExA[]> action = getAction(type, items, param);
                    switch (info.Command)
                    {
                        case SevenZipCommandType.CustomCompress:
                            // CustomCompressType is tested before string. Any other param,
                            // including null, reaches the ArgumentException below.
                            if (param is CustomCompressType)
                            {
                                // A CustomCompressType value not listed below leaves typeName empty
                                // in the caption and hint.
                                string typeName = "";
                                switch ((CustomCompressType)param)
                                {
                                    case CustomCompressType.SevenZip:
                                        typeName = "7z"; break;
                                    case CustomCompressType.Zip:
                                        typeName = "Zip"; break;

                                }
                                // The type name fills {1} in the caption and {0} in the hint; for
                                // Zip the caption ends in "Zip...".
                                return new CustomCommandExA(
                                    new CommandInfo(string.Format(info.Caption, operation, typeName),
                                        string.Format(info.Hint, typeName), info.Icon),
                                    action);
                            }
                            // A string param is inserted verbatim into both the caption and the
                            // hint.
                            if (param is string)
                            {
                                {
                                    return new CustomCommandExA(
                                        new CommandInfo(string.Format(info.Caption, operation, param),
                                    string.Format(info.Hint, param), info.Icon),
                                    action);
                                }
                            }
                            throw new ArgumentException("Invalid argument for Compress command.");
                        case SevenZipCommandType.DecompressSpecialDir:
                            if (param is IDirectoryInfoExA)
                            {
                                IDirectoryInfoExA specialDirectory = param as IDirectoryInfoExA;
                                // Backslashes in the path become forward slashes, since
                                // backslashes in a caption separate its segments; for example
                                // C:\Temp\Out appears as C:/Temp/Out.
                                return new CustomCommandExA(
                                    new CommandInfo(string.Format(info.Caption, operation, specialDirectory.ParseName.Replace("\\", "/")),
                                string.Format(info.Hint, specialDirectory.Name), info.Icon),
                                action);
                            }
                            if (param is string)
                            {
                                {
                                    return new CustomCommandExA(
                                        new CommandInfo(string.Format(info.Caption, operation, (param as string).Replace("\\", "/")),
                                    string.Format(info.Hint, PathEx.GetFileName(param as string)), info.Icon),
                                    action);
                                }
                            }
                            throw new ArgumentException("param not IDirectoryInfoExA/String");
                        // The remaining rows, including the separators and Password, ignore param
                        // and use their hint without formatting.
                        default:
                            return new CustomCommandExA(
                                    new CommandInfo(string.Format(info.Caption, operation),
                                info.Hint, info.Icon),
                                action);
                    }
                }
            // Reached only when no table row has the requested type.
            return null;
        }

        public static CustomCommandExA GetCommand(SevenZipCommandType type, IFileSystemInfoExA[] items)
        { return GetCommand(type, items, null); }

        #region Public Methods
        #region Tools
        private static void DoAddWork(IFileSystemInfoExA[] items, SevenZipInfoExA destArchive)
        {
            // Copies the items into the archive through a spawned copy work, which is started
            // straight away.
            int ID = WorkSpawnerExA.SpawnCopyWork(items, destArchive, true);
            WorkSpawner.Start(ID);
        }

        private static void DoAddWork(IFileSystemInfoExA[] items, string destArchivePath)
        {
            // A path that DirectoryExA reports as existing must parse as a SevenZipInfoExA,
            // otherwise it is rejected.
            if (DirectoryExA.Exists(destArchivePath))
            {
                {
                    SevenZipInfoExA fsi = FileSystemInfoExA.FromStringParse(destArchivePath) as SevenZipInfoExA;
                    if (fsi == null)
                    {
                        throw new ArgumentException(string.Format("Input path {0} is not an Archive", destArchivePath));
                    }
                    else
                    {
                        DoAddWork(items, fsi);
                    }
                }
            }
            else if (FileExA.Exists(destArchivePath))
            {
                throw new ArgumentException(string.Format("Input path {0} is not an Archive", destArchivePath));
            }
            else
            {
                // New archive: the parent must parse as a directory, otherwise
                // FileNotFoundException names the parent path.
                string parentPath = PathEx.GetDirectoryName(destArchivePath);
                {
                    IDirectoryInfoExA vdir = FileSystemInfoExA.FromStringParse(parentPath) as IDirectoryInfoExA;
                    if (vdir == null)
                    {
                        throw new FileNotFoundException(parentPath);
                    }
                    else
                    {
                        // The format is the extension without its dot; for example "backup.7z"
                        // gives "7z".
                        string format = PathEx.GetExtension(destArchivePath).Replace(".", "");
                        SevenZipInfoExA varc = vdir.CreateVirtualDirectory(PathEx.GetFileName(destArchivePath), format) as SevenZipInfoExA;
                        if (varc == null)
                            throw new Exception("Error when constructing Archive.");
                        DoAddWork(items, varc);
                    }
                }
            }
        }

        private static void DoAddWork(string defaultExt, IFileSystemInfoExA[] items)
        {
            // With no items the proposed name stays empty.
            string defaultFilename = "";
            switch (items.Length)
            {
                case 0:
                    break;
                case 1:
                    // A single item proposes its own path with the new extension; for example
                    // C:\Docs\report.txt gives C:\Docs\report.zip.
                    defaultFilename = PathEx.ChangeExtension(items[0].ParseName, defaultExt);
                    break;
                default:
                    // With several items the archive goes in the first item's parent and is named
                    // after that parent; for example parent C:\Docs gives C:\Docs\Docs.zip.
                    defaultFilename = PathEx.Combine(items[0].Parent.ParseName, PathEx.ChangeExtension(items[0].Parent.Name, defaultExt));
                    break;
            }

            // Any other extension keeps index 0, the Zip entry of strSaveFilter.
            int filterIdx = 0;
            switch (defaultExt.ToLower())
            {
                case ".zip":
                    filterIdx = filterIdxZip;
                    break;
                case ".7z":
                    filterIdx = filterIdx7z;
                    break;
            }

            string filename = DialogFactoryLibrary.PromptSaveFile(defaultExt, strSaveFilter, filterIdx, Texts.strAddTo, defaultFilename);
            // A null result from the dialog means no file was chosen, and nothing is done.
            if (filename != null)
                DoAddWork(items, filename);
        }

        /// <summary>
        /// Values other than SevenZip and Zip do nothing.
        /// </summary>
        private static void DoAddWork(IFileSystemInfoExA[] items, CustomCompressType compressType)
        {
            switch (compressType)
            {
                case CustomCompressType.SevenZip:
                    DoAddWork(".7z", items); break;
                case CustomCompressType.Zip:
                    DoAddWork(".zip", items); break;
            }
        }

        /// <summary>
        /// The plain Compress command always proposes a .zip name.
        /// </summary>
        private static void DoAddWork(IFileSystemInfoExA[] items)
        { DoAddWork(".zip", items); }


        /// <summary>
        /// Extraction is run as a copy work from the archive to dest. The finish handler is
        /// attached before Start so it cannot miss the finish event.
        /// </summary>
        private static void DoExtractWork(IDirectoryInfoExA dest, IFileSystemInfoExA[] items, Action<int> completeWork)
        {
            int ID;
            ID = WorkSpawnerExA.SpawnCopyWork(items, dest, true);
            if (completeWork != null)
                WorkSpawner.Works[ID].WorkFinished += (object o, WorkFinishedEventArgs e) =>
                {
                    // Uses the ID captured from the local above, which is assigned before the
                    // handler can run.
                    completeWork(ID);
                };
            WorkSpawner.Start(ID);
        }

        private static void DoExtractWork(IDirectoryInfoExA dest, IFileSystemInfoExA[] items)
        {
            DoExtractWork(dest, items, null);
        }

        private static void DoExtractWork(string dest, IFileSystemInfoExA[] items)
        {
            // A missing dest is created as a child of its parent, which must already parse as a
            // directory. An existing dest must itself parse as a directory.
            if (!DirectoryExA.Exists(dest))
            {
                IDirectoryInfoExA destDir = FileSystemInfoExA.FromStringParse(PathEx.GetDirectoryName(dest)) as IDirectoryInfoExA;
                if (destDir == null)
                    throw new ArgumentException(string.Format("Parent directory {0} not exists", PathEx.GetDirectoryName(dest)));
                DoExtractWork(destDir.CreateDirectory(PathEx.GetFileName(dest)), items, null);
            }
            else
            {
                IDirectoryInfoExA destDir = FileSystemInfoExA.FromStringParse(dest) as IDirectoryInfoExA;
                if (destDir == null)
                    throw new ArgumentException(string.Format("Target path {0} is not a directory", dest));
                DoExtractWork(destDir, items, null);
            }
        }

        private static void DoExtractWork(IFileSystemInfoExA[] items)
        {
            // Needs at least one item. Climbs parents until it reaches a DirectoryInfoExA and
            // proposes that folder; if there is none, it proposes the desktop.
            IDirectoryInfoExA parent = items[0].Parent;
            while (parent != null && !(parent is DirectoryInfoExA))
                parent = parent.Parent;
            string defaultDirectory = (parent != null) ? parent.ParseName : DirectoryInfoExA.DesktopDirectory.ParseName;
            defaultDirectory = DialogFactoryLibrary.BrowseFolder("Please select where to extract to : ", defaultDirectory);
            if (defaultDirectory != null)
                DoExtractWork((FileSystemInfoExA.FromStringParse(defaultDirectory)) as IDirectoryInfoExA, items);
        }

        private static void DoTestWork(IFileSystemInfoExA[] items, Action<int> completeWork)
        {
            int ID;
            // Testing runs as a custom work named "test" over the items.
            ID = WorkSpawnerExA.SpawnCustomWork("test", items, true);
            if (completeWork != null)
                WorkSpawner.Works[ID].WorkFinished += (object o, WorkFinishedEventArgs e) =>
                {
                    completeWork(ID);
                };
            WorkSpawner.Start(ID);
        }
        #endregion


        /// <summary>
        /// Performs compressing/extracting 
        /// </summary>
        /// <param name="param">param is string, IDirectoryInfoExA, or Compress Enum.</param>
        public static void DoWork(SevenZipCommandType type, IFileSystemInfoExA[] items, object param)
        {
            switch (type)
            {
                case SevenZipCommandType.Decompress:
                    DoExtractWork(items); break;
                case SevenZipCommandType.DecompressSpecialDir:
                    // An empty selection, or a param that is neither a directory nor a string,
                    // does nothing.
                    if (items.Length > 0)
                    {
                        if (param is IDirectoryInfoExA)
                            DoExtractWork(param as IDirectoryInfoExA, items);
                        else if (param is string)
                            DoExtractWork(param as string, items);
                    }
                    break;
                case SevenZipCommandType.Checkout:
                    {
                        // Checkout extracts into a fresh temporary path and opens it with the
                        // shell, but only once the work's result is Successful.
                        string tempPath = COFETools.NewTempPath();
                        IDirectoryInfoExA temp =
                            FileSystemInfoExA.FromStringParse(tempPath) as IDirectoryInfoExA;
                        Action<int> completeWork =
                            (int ID) =>
                            {
                                if (WorkSpawner.Works[ID].WorkResult == WorkResultType.Successful)
                                    System.Diagnostics.Process.Start(tempPath);
                            };
                        DoExtractWork(temp, items, completeWork);
                        break;
                    }
                case SevenZipCommandType.Test:
                    DoTestWork(items, null); break;
                case SevenZipCommandType.Password:
                    {
                        // Only the first item's archive root is used; if that root is not a
                        // SevenZipInfoExA, nothing happens.
                        SevenZipInfoExA archive = (COFETools.getDirectoryRoot(items[0], true) as SevenZipInfoExA);
                        if (archive != null)
                        {
                            ICustomInputDialog dialog = DialogFactoryLibrary.NewInputDialog();
                            dialog.IsInputMasked = true;
                            dialog.Message = string.Format("Please enter the password for {0}", archive.Name);
                            // The current password pre-fills the masked input. On cancel the
                            // original value is written back, so the stored password stays as it
                            // was.
                            string password = SevenZipDirectoryLister.getPassword(archive);
                            dialog.Input = password;
                            dialog.IsRememberInputEnabled = false;
                            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                SevenZipDirectoryLister.setPassword(archive, dialog.Input);
                            }
                            else
                                SevenZipDirectoryLister.setPassword(archive, password);
                        }
                        break;
                    }
                case SevenZipCommandType.Compress:
                    DoAddWork(items); break;
                case SevenZipCommandType.CustomCompress:
                    // As in GetCommand, CustomCompressType is checked before string; any other
                    // param does nothing here.
                    if (param is CustomCompressType)
                        DoAddWork(items, (CustomCompressType)param);
                    else if (param is string)
                        DoAddWork(items, param as string);
                    break;
            }
        }
        #endregion
    }
}
