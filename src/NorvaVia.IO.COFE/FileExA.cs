/*
 * Static, path-based file operations over the COFE item model. Each path is parsed with
 * FileSystemInfoExA.FromStringParse and the call is handed to the resulting item. getFile is the
 * shared resolver for the open, append, text and create methods: an IFileBasedFS item stands for
 * its RootFile, an IFileInfoExA stands for itself, and anything else raises IOException. Copying
 * into a directory is handed to COFETools.Copy.
 */
using System;
using System.IO.Tools;
using System.IO;

namespace NorvaVia.IO.COFE
{
    public static class FileExA
    {
        //Copy from item to directory
        public static void Copy(IFileInfoExA file, IDirectoryInfoExA toDir)
        {
            COFETools.Copy(file, toDir);
        }

        /// <summary>
        /// The copy keeps the file name, so dest must end in the same name as source. For example,
        /// a\x.txt to b\x.txt copies into b, while a\x.txt to b\y.txt throws
        /// NotImplementedException.
        /// </summary>
        public static void Copy(String source, String dest)
        {
            IFileInfoExA fSource = getFile(source);
            String toPath = Path.GetDirectoryName(dest);
            String sourceName = Path.GetFileName(source);
            String destName = Path.GetFileName(dest);
            if (sourceName != destName)
                throw new NotImplementedException("Rename while copy is not supported yet.");

            IDirectoryInfoExA toDir = (IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(toPath);
            if (fSource == null)
                throw new FileNotFoundException("Source not found", source);
            if (toDir == null)
                throw new FileNotFoundException("Destation directory not found", toPath);
            Copy(fSource, toDir);
        }

        /// <summary>
        /// Asks the ordinary file system through FileEx.Exists first and parses the path only when
        /// that fails.
        /// </summary>
        public static bool Exists(String path)
        {
            if (FileEx.Exists(path)) return true; else
                try
                {
                    IFileSystemInfoExA fi = FileSystemInfoExA.FromStringParse(path);
                    // An IFileBasedFS item counts as a file here as well. An invalid cast or a
                    // missing item gives false, and any other exception propagates.
                    return fi.Exists && ((fi as IFileInfoExA != null) || (fi as IFileBasedFS != null));
                }
                catch (InvalidCastException)
                {
                    return false;
                }
                catch (FileNotFoundException)
                {
                    return false;
                }
        }

        //Get file location
        private static IFileInfoExA getFile(String path)
        {
            IFileSystemInfoExA item = FileSystemInfoExA.FromStringParse(path);
            IFileInfoExA fileitem = (item as IFileBasedFS != null) ?  (item as IFileBasedFS).RootFile :
                 (item as IFileInfoExA != null) ? item as IFileInfoExA : null;
                if (fileitem == null)
                    throw new IOException(path + " is not a file.");
            return fileitem;
        }

        public static void Delete(String path)
        {
            IFileSystemInfoExA item = FileSystemInfoExA.FromStringParse(path);
            // IFileInfoExA is checked before IFileBasedFS. For an IFileBasedFS item its RootFile
            // is deleted, and any other item raises IOException.
            if (item as IFileInfoExA != null)
                item.Delete();
            else if (item as IFileBasedFS != null)
                (item as IFileBasedFS).RootFile.Delete();
                else
                    throw new IOException(path + " is not a file.");
        }

        public static FileStreamEx OpenRead(String path)
        {
            return getFile(path).OpenRead();
        }

        public static StreamWriter AppendText(String path)
        {
            return getFile(path).AppendText();
        }

        public static StreamReader OpenText(String path)
        {
            return getFile(path).OpenText();
        }

        public static FileStreamEx Open(String path, FileMode mode, FileAccess access)
        {
            return getFile(path).Open(mode, access);
        }

        public static FileStreamEx Open(String path, FileMode mode)
        {
            return getFile(path).Open(mode);
        }

        public static FileStreamEx Open(String path)
        {
            return getFile(path).Open();
        }

        public static FileStreamEx Create(String path)
        {
            return getFile(path).Create();
        }
    }
}
