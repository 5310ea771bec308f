using System.IO;
using SevenZip;
namespace NorvaVia.IO.COFE.SevenZip
{
    /// <summary>
    /// Represents the 7-Zip archive file itself as the root folder of its contents. It is built
    /// from the archive file, its parse name, raw data or serialization, and is listed through the
    /// shared SevenZipDirectoryLister.
    /// </summary>
    public sealed class SevenZipInfoExA : FileBasedInfoExA
    {        
        public SevenZipInfoExA(IFileInfoExA rootFile) : base(rootFile)
        { }
        public SevenZipInfoExA(string parseName) : base(parseName)
        { }
        internal SevenZipInfoExA(string parseName, bool hasSubFolder, bool refreshed)
            : base(parseName, hasSubFolder, refreshed)
        { }

        public SevenZipInfoExA(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        public override IDirectoryLister directoryLister
        {
            get
            {
                return SevenZipDirectoryLister.Instance;
            }
        }
        #region Overrides

        /// <summary>
        /// Writable only when the archive file lacks the ReadOnly attribute and the lister accepts
        /// the archive's name as writable.
        /// </summary>
        protected override bool getCanWrite()
        {
            return ((embeddedArchive.Attributes & FileAttributes.ReadOnly) == 0 && SevenZipDirectoryLister.IsArchiveWritable(Name));
        }
        #endregion

    }
}
