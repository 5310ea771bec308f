/*
 * Describes a file stored inside a 7-Zip archive. Each constructor fills the base class's file
 * data (write time, length, checksum as hex text, encrypted flag) from a different source: an
 * archive listing entry, a lookup by parse name, an extracted temporary file or raw values.
 * initParent walks back up to a folder or the archive root, as directory entries do.
 */
using System;
using System.IO;
using SevenZip;
namespace NorvaVia.IO.COFE.SevenZip
{
    public sealed class SevenZipFileInfoExA : FileBasedFileInfoExA
    {        

        /// <summary>
        /// The name is the last segment of the entry's path inside the archive. Size is cast to
        /// long, and Crc is turned into hex text.
        /// </summary>
        public SevenZipFileInfoExA(IDirectoryInfoExA parent, ArchiveFileInfo afi)
            : base(parent, Path.GetFileName(afi.FileName))
        {
            init(new FBFileData
                    (afi.LastWriteTime, 
                    (long)afi.Size, 
                    afi.Crc.ConvertToHex(), 
                    afi.Encrypted));
        }

        public SevenZipFileInfoExA(string parseName) : base(SevenZipDirectoryInfoExA.constructParent(parseName), SevenZipDirectoryInfoExA.getFileName(parseName))
        {            
            IDirectoryInfoExA dirInfo = SevenZipDirectoryInfoExA.constructParent(parseName);
            
            try 
            {
                SevenZipFileInfoExA itemInfo = FromStringIterate(dirInfo, SevenZipDirectoryInfoExA.getFileName(parseName)) as SevenZipFileInfoExA;
                // Null means the name did not resolve to a file, for example because it is a
                // folder. This IOException is not caught below, since only FileNotFoundException
                // is handled.
                if (itemInfo == null)
                    throw new IOException("Not a file - " + parseName);                    
                

                // The checksum is copied from the found item. The encrypted flag is always false
                // on this path.
                init(new FBFileData
                         (itemInfo.LastWriteTime,                          
                         itemInfo.Length,                                                  
                         itemInfo.CRC,
                         false));
                init(itemInfo.embeddedItem);
            }
            catch (FileNotFoundException)
            {
                // When the entry does not exist, an empty placeholder is set up: current time,
                // zero length and an empty checksum, backed by a FileInfoEx at TempPath.
                init(new FBFileData
                         (DateTime.Now,                   
                         0,                                                
                         "",
                         false));
                init(new FileInfoEx(TempPath));
            };
        }

        internal SevenZipFileInfoExA(string parseName, string relativePath, FileInfoEx tempEmbeddedItem)
            : base(parseName, relativePath)
        {
            // Refresh first so that Exists and Length describe the file on disk now. The checksum
            // is computed over the whole temporary file, not taken from the archive.
            tempEmbeddedItem.Refresh();
            if (!tempEmbeddedItem.Exists)
                throw new IOException(tempEmbeddedItem.FullName + " not exists!.");
            
            init(new FBFileData(tempEmbeddedItem.LastWriteTime, 
                tempEmbeddedItem.Length,
                Helper.GetFileCRC(tempEmbeddedItem.FullName),
                false));            
        }

        internal SevenZipFileInfoExA(string parseName, string relativePath, DateTime fileTime, uint length,
            uint crc, bool encrypted) : base(parseName, relativePath)
        {
            init(new FBFileData(fileTime, length, crc.ConvertToHex(), encrypted));
        }

        public SevenZipFileInfoExA(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        #region embedded item
        protected override IDirectoryInfoExA initParent()
        {
            string newparseName = Path.GetDirectoryName(ParseName);
            string newrelativePath = Path.GetDirectoryName(RelativePath);
            // Same trimming as in the directory version, but the parent made here is marked as not
            // refreshed.
            if (newrelativePath == "")
            {
                return new SevenZipInfoExA(newparseName, true, false);
            }
            else
                return new SevenZipDirectoryInfoExA(newparseName, newrelativePath, true, false);
        }
        #endregion
    }
}
