/*
 * Represents a folder inside a 7-Zip archive, built on the file-based directory base class.
 * Instances come from a parse name, a parent plus a subfolder name, raw internal data or
 * serialization. Listing goes through the shared SevenZipDirectoryLister, and the parent is
 * rebuilt on demand by trimming one path segment.
 */
using System.IO;
using SevenZip;
namespace NorvaVia.IO.COFE.SevenZip
{
    public sealed class SevenZipDirectoryInfoExA : FileBasedDirectoryInfoExA
    {        
        public SevenZipDirectoryInfoExA(string parseName) : base(constructParent(parseName), getFileName(parseName))
        {
        }

        internal SevenZipDirectoryInfoExA(string parseName, string relativePath, bool hasSubFolder, bool refreshed)
            : base(parseName, relativePath, hasSubFolder, refreshed)
        {
        }

        public SevenZipDirectoryInfoExA(IDirectoryInfoExA parent, string subdirName)
            : base(parent, subdirName)
        { 
        }

        public SevenZipDirectoryInfoExA(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        public override IDirectoryLister directoryLister
        {
            get
            {
                return SevenZipDirectoryLister.Instance;
            }
        }
        #region Statics
        /// <summary>
        /// Forwards to the base helper; it is internal so SevenZipFileInfoExA can split a parse
        /// name the same way.
        /// </summary>
        internal static string getFileName(string parseName)
        {
            return FileBasedDirectoryInfoExA.getFileName(parseName);
        }

        internal static IVirtualDirectoryInfoExA constructParent(string parseName)
        {
            return FileBasedDirectoryInfoExA.constructParent(parseName);
        }
        #endregion

        #region embedded item
        /// <summary>
        /// Trims the last segment off both paths: RelativePath "x\y" gives a folder "x", while "x"
        /// gives "", so the parent becomes the archive root. Both kinds of parent are marked as
        /// having subfolders and as refreshed.
        /// </summary>
        protected override IDirectoryInfoExA initParent()
        {
            string newparseName = Path.GetDirectoryName(ParseName);
            string newrelativePath = Path.GetDirectoryName(RelativePath);
            if (newrelativePath == "")
                return new SevenZipInfoExA(newparseName, true, true);
            else
                return new SevenZipDirectoryInfoExA(newparseName, newrelativePath, true, true);
        }
        #endregion
    }
}
