namespace Cake3
{
    public class ExtractOptions
    {
        public string archiveName;
        public string extractFolder;
        /// <summary>Masks of paths inside the archive ("*", "docs\*"); a folder brings its content.</summary>
        public string[] extractItem;
        /// <summary>False: a file already in extractFolder is kept (and reported as a message).</summary>
        public bool allowOverwrite;
        /// <summary>True: entries keep their folders below extractFolder; false: files go flat into it.</summary>
        public bool extractFullPath;
        public string password = "";

        public ExtractOptions(string archiveName, string extractFolder, string[] extractItem, bool allowOverwrite, bool extractFullPath)
        {
            this.archiveName = archiveName;
            this.extractFolder = extractFolder;
            this.extractItem = extractItem;
            this.allowOverwrite = allowOverwrite;
            this.extractFullPath = extractFullPath;
        }
    }

    public class AddOptions
    {
        /// <summary>fmCompress: a folder goes in with its tree, paths kept below baseFolder.</summary>
        public enum folderMode { fmCompress }
        /// <summary>amUpdate: the archive is updated; entries of the same path are replaced.</summary>
        public enum updateMode { amUpdate }

        public string archiveName;
        /// <summary>Files and folders to add; a name with * or ? adds what matches it in its folder and below.</summary>
        public string[] addFile;
        /// <summary>0 (store) to 9 (ultra).</summary>
        public int compressionLevel;
        public folderMode addFolder;
        public updateMode addMode = updateMode.amUpdate;
        public string password;
        /// <summary>Asks nothing of the user; this kit never shows a dialog.</summary>
        public bool dialogless;
        /// <summary>Paths inside the archive are taken relative to this folder ("" or outside it: the item's own folder).</summary>
        public string baseFolder = "";

        public AddOptions(string archiveName, string[] addFile, int compressionLevel, folderMode addFolder, string password, bool dialogless)
        {
            this.archiveName = archiveName;
            this.addFile = addFile;
            this.compressionLevel = compressionLevel;
            this.addFolder = addFolder;
            this.password = password;
            this.dialogless = dialogless;
        }
    }
}
