using System;
using System.IO;
using NorvaVia.IO.COFE.Work;

namespace NorvaVia.IO.COFE
{
    public static class COFETools
    {
        /// <summary>Where virtual entries are expanded.</summary>
        public static string RootTempPath
        {
            get { return Path.Combine(Path.GetTempPath(), "NorvaVia"); }
        }

        /// <summary>Where the works' logs go by default.</summary>
        public static string RootLogPath
        {
            get { return Path.Combine(Constants.CofeDir, "Logs"); }
        }

        /// <summary>A new, existing, empty folder under RootTempPath.</summary>
        public static string NewTempPath()
        {
            string path = Path.Combine(RootTempPath, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        public static bool IsFileBasedFS(IFileSystemInfoExA item)
        {
            return item is IFileBasedFS;
        }

        /// <summary>
        /// The top folder of the lister tree an entry is in (the archive of an entry inside it);
        /// for a file-system entry, its top folder.
        /// </summary>
        public static IDirectoryInfoExA getDirectoryRoot(IFileSystemInfoExA item, bool virtualRoot)
        {
            VirtualFileSystemInfoExA vitem = item as VirtualFileSystemInfoExA;
            if (vitem != null)
                return (vitem is VirtualDirectoryInfoExA) ? (vitem as VirtualDirectoryInfoExA).Root : (vitem.Parent as VirtualDirectoryInfoExA).Root;
            IDirectoryInfoExA dir = (item as IDirectoryInfoExA) ?? item.Parent;
            while (dir.Parent != null) dir = dir.Parent;
            return dir;
        }

        /// <summary>Asks whether to delete count items.</summary>
        public static bool CustomDeleteDialog(int count)
        {
            return System.Windows.Forms.MessageBox.Show(string.Format("Delete {0} item(s)?", count), "Delete",
                System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes;
        }

        /// <summary>Expands a virtual entry to its temp path, so that it has a file on disk; an archive has its own file already.</summary>
        public static void CreateTemporaryItem(IVirtualFileSystemInfoExA item)
        {
            if (!item.IsExpanded && !(item is IFileBasedFS)) item.expandSelf();
        }

        public static string FormatString(string mask, IFileSystemInfoExA[] items)
        {
            return COFEWorkTools.FormatCaption(mask, items);
        }

        /// <summary>Copies a file into a folder: on disk, or put into a virtual folder by its lister.</summary>
        public static void Copy(IFileInfoExA file, IDirectoryInfoExA toDir)
        {
            Copy(file, toDir, true);
        }

        /// <summary>Copies a file or a folder tree into toDir, under its own name.</summary>
        public static void Copy(IFileSystemInfoExA item, IDirectoryInfoExA toDir, bool raiseAlert)
        {
            if (toDir is IVirtualDirectoryInfoExA)
            {
                (toDir as VirtualDirectoryInfoExA).directoryLister.Put((IVirtualDirectoryInfoExA)toDir, item, raiseAlert);
                return;
            }
            string target = Path.Combine(toDir.FullName, item.Name);
            if (item is IDirectoryInfoExA)
            {
                IDirectoryInfoExA targetDir = toDir.CreateDirectory(item.Name);
                foreach (IFileSystemInfoExA sub in (item as IDirectoryInfoExA).EnumerateFileSystemInfos("*"))
                    Copy(sub, targetDir, raiseAlert);
            }
            else
                File.Copy(item.FullName, target, true);
        }
    }
}
