/*
 * Represents a single file stored inside an archive, keeping its time, length and CRC in private
 * fields. Constructors fill these from a listing entry, from an existing entry found by parse
 * name, from an extracted temp file, from explicit values or from serialized data. All three
 * timestamps report the one stored file time. Reading and writing go through FileStreamExA streams
 * opened on the full name, and MoveTo is carried out as copy then delete.
 */
using System;
using System.IO;
using System.Runtime.Serialization;


using Cake3;
using NorvaVia.IO.COFE.Archive.IO.Lister;

namespace NorvaVia.IO.COFE
{
    public class ArchiveFileInfoExA : VirtualFileSystemInfoExA, IVirtualFileInfoExA, ISerializable
    {
        /// <summary>
        /// Runs once before the type is first used, registering the archive lister.
        /// </summary>
        static ArchiveFileInfoExA()
        {
            ArchiveDirectoryLister.Register();
        }
        #region Overrides

        protected override System.IO.FileAttributes getAttributes()
        {
            // A missing entry reports Temporary. An existing one reports Normal or ReadOnly
            // depending on whether the root archive can be written.
            return 
                (this.Exists) ? (
                        (CAKETools.getArchiveRoot(this).canWrite) ?
                            System.IO.FileAttributes.Normal :
                            System.IO.FileAttributes.ReadOnly) : System.IO.FileAttributes.Temporary;
        }

        private DateTime _fileTime;
        protected override System.DateTime getCreationTime()
        {
            return _fileTime;
        }

        protected override System.DateTime getLastAccessTime()
        {
            return _fileTime;
        }

        protected override System.DateTime getLastWriteTime()
        {
            return _fileTime;
        }

        /// <summary>
        /// Same derivation as in the archive folder: an entry whose relative path has no folder
        /// part gets the archive itself as parent.
        /// </summary>
        protected override IDirectoryInfoExA initParent()
        {
            String baseName = System.IO.Path.GetDirectoryName(ParseName);
            String subName = System.IO.Path.GetDirectoryName(RelativePath);

            if (subName == "") return new ArchiveInfoExA(baseName, true, false);
            else return new ArchiveDirectoryInfoExA(baseName, subName, true, false);
        }
        #endregion

        public ArchiveFileInfoExA(IDirectoryInfoExA parent, ContentType ct) : base(parent, System.IO.Path.GetFileName(ct.fileName), false)
        {
            // Time and size come straight from the listing entry; the CRC is stored as hex text.
            init(ct.fileTime, ct.fileSize, System.IO.Helper.ConvertToHex(ct.fileCRC));
        }

        /// <summary>
        /// Looks up an existing entry of this name in the resolved parent and copies its metadata
        /// and embedded item.
        /// </summary>
        public ArchiveFileInfoExA(string parseName) : base(ArchiveDirectoryInfoExA.constructParent(parseName), ArchiveDirectoryInfoExA.getFileName(parseName), false)
        {
            IDirectoryInfoExA parentResult = ArchiveDirectoryInfoExA.constructParent(parseName) as IDirectoryInfoExA;
            try
            {
                ArchiveFileInfoExA result = FileSystemInfoExA.FromStringIterate(parentResult, ArchiveDirectoryInfoExA.getFileName(parseName)) as ArchiveFileInfoExA;
                // A name that resolves to something other than an archive file, such as a folder,
                // is rejected.
                if (result == null)
                    throw new IOException("Not a file - " + parseName);
                init(result.LastWriteTime, (uint)result.Length, result.CRC);

                base.init(result.embeddedItem);
            }
            catch (FileNotFoundException)
            {
                // When the entry is not found it is treated as a new file: current time, zero
                // length, empty CRC and an embedded item at its temp path.
                init(DateTime.Now, 0, "");
                base.init(new FileInfoEx(base.TempPath));
            }
        }

        private void init(DateTime fileTime, uint length, string crc)
        {
            _fileTime = fileTime;
            _length = length;
            _crc = crc;
        }

        internal ArchiveFileInfoExA(string parseName, string relativePath, FileInfoEx tempEmbeddedItem) 
            : 
            base(parseName, relativePath, tempEmbeddedItem)
        {
            // Refreshed first so Exists, time and length reflect the current temp file; a missing
            // file throws.
            tempEmbeddedItem.Refresh();
            if (!tempEmbeddedItem.Exists)
                throw new IOException(tempEmbeddedItem.FullName + " not exists!.");

            // Metadata is taken from the extracted file itself, including a freshly computed CRC.
            init(tempEmbeddedItem.LastWriteTime, (uint)tempEmbeddedItem.Length, System.IO.Helper.GetFileCRC(tempEmbeddedItem.FullName));
        }

        internal ArchiveFileInfoExA(string parseName, string relativePath, DateTime fileTime, uint length, long crc)
            :
            base(parseName, relativePath)
        {
            init(fileTime, length, System.IO.Helper.ConvertToHex((uint)crc));
        }

        // De-serialization constructor
        public ArchiveFileInfoExA(SerializationInfo info, StreamingContext context) : base(info, context) 
        {
            // Reads the keys written by GetObjectData.
            init(info.GetDateTime("FileTime"), info.GetUInt32("Length"), info.GetString("CRC"));
        }

        private long _length;
        public long Length
        {
            get
            {
                return _length;
            }
        }

        private string _crc;
        public string CRC
        {
            get
            {
                return _crc;
            }
        }

        public void MoveTo(String destFileName)
        {
            // Copies, resolves the destination, then deletes the source. If any step throws, the
            // error is wrapped in an IOException, and a copy made before a failed delete stays in
            // place.
            try
            {
                FileExA.Copy(FullName, destFileName);
                
                FileSystemInfoExA.FromStringParse(destFileName);

                Delete();
            }
            catch (Exception ex)
            {
                // Breaks into an attached debugger before the wrapped exception is thrown.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw new IOException("Move failed.", ex);
            }
        }

        #region IO.FILE like functions
        public FileStreamEx OpenRead()
        {
            return Open(FileMode.Open, FileAccess.Read);
        }

        public StreamWriter AppendText()
        {
            return new StreamWriter(Open(FileMode.Append, FileAccess.ReadWrite));
        }

        public StreamReader OpenText()
        {
            return new StreamReader(OpenRead());
        }

        public FileStreamEx Open(FileMode mode, FileAccess access)
        {
            return new FileStreamExA(FullName, mode, access);
        }

        public FileStreamEx Open(FileMode mode)
        {
            return new FileStreamExA(FullName, mode);
        }

        public FileStreamEx Open()
        {
            return new FileStreamExA(FullName, FileAccess.ReadWrite);
        }

        public FileStreamEx Create()
        {
            // Unlike the other openers, passes this entry rather than its full name, with
            // FileMode.Create.
            return new FileStreamExA(this, FileMode.Create);
        }


        #endregion

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Written before the base data, under the keys the deserialization constructor reads
            // back.
            info.AddValue("FileTime", _fileTime );
            info.AddValue("Length", _length);
            info.AddValue("CRC", _crc);
            base.GetObjectData(info, context);
        }

    }

}
