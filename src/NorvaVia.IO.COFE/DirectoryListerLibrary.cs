using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvaVia.IO.COFE
{
    /// <summary>Serves the entries of one kind of virtual folder (archives, bookmarks).</summary>
    public interface IDirectoryLister
    {
        IEnumerable<FileSystemInfoExA> List(IVirtualDirectoryInfoExA parent, bool refresh);
        bool Exists(IVirtualFileSystemInfoExA item);
        void Expand(IVirtualFileSystemInfoExA item);
        IVirtualFileSystemInfoExA CreateFile(IVirtualFileSystemInfoExA parent, string name);
        IVirtualDirectoryInfoExA CreateDirectory(IVirtualDirectoryInfoExA parent, string dir);
        /// <summary>Creates a virtual folder of the given type (an archive format) in parent; null when this lister does not make that type.</summary>
        IVirtualDirectoryInfoExA CreateVirtualDirectory(IDirectoryInfoExA parent, string dir, string type);
        void Rename(IVirtualFileSystemInfoExA item, string newName);
        string Put(IVirtualDirectoryInfoExA dir, IFileSystemInfoExA item, bool raiseAlert);
        void Delete(IVirtualFileSystemInfoExA item, bool raiseAlert);
        /// <summary>The entry of a path this lister serves, else null.</summary>
        FileSystemInfoExA ParseDisplayName(string displayName);
        /// <summary>The lister's view of a file-system entry (an archive file as a folder), else null.</summary>
        FileSystemInfoExA ConvertItem(FileSystemInfoExA item);
        /// <summary>Entries this lister adds to a file-system folder (its root under the Desktop).</summary>
        FileSystemInfoExA[] AppendItems(DirectoryInfoExA parent);
    }

    public static class DirectoryListerExtension
    {
        /// <summary>Expands a whole folder (an archive) to its temp path.</summary>
        public static void ExpandAll(this IDirectoryLister lister, IVirtualDirectoryInfoExA dir)
        {
            lister.Expand(dir);
        }
    }

    public static class DirectoryListerLibrary
    {
        static List<IDirectoryLister> _listers = new List<IDirectoryLister>();

        public static IEnumerable<IDirectoryLister> Listers
        {
            get { lock (_listers) return _listers.ToArray(); }
        }

        public static void Register(IDirectoryLister lister)
        {
            lock (_listers)
                if (!_listers.Contains(lister))
                    _listers.Add(lister);
        }

        internal static FileSystemInfoExA ParseDisplayName(string displayName)
        {
            return Listers.Select(l => l.ParseDisplayName(displayName)).FirstOrDefault(i => i != null);
        }

        internal static FileSystemInfoExA ConvertItem(FileSystemInfoExA item)
        {
            return Listers.Select(l => l.ConvertItem(item)).FirstOrDefault(i => i != null);
        }

        internal static IEnumerable<FileSystemInfoExA> AppendItems(DirectoryInfoExA parent)
        {
            List<FileSystemInfoExA> items = new List<FileSystemInfoExA>();
            foreach (IDirectoryLister lister in Listers)
                items.AddRange(lister.AppendItems(parent));
            return items;
        }
    }

    public class FileSystemChangedEventArgs : EventArgs
    {
        public ModifiedAction Action { get; private set; }
        public IFileSystemInfoExA Entry { get; private set; }
        public string OldParseName { get; private set; }

        public FileSystemChangedEventArgs(ModifiedAction action, IFileSystemInfoExA entry, string oldParseName)
        {
            Action = action; Entry = entry; OldParseName = oldParseName;
        }
    }

    /// <summary>Where listers report changes of their entries; views listen to Changed to refresh.</summary>
    public static class FileSystemWatcherLibrary
    {
        public static event EventHandler<FileSystemChangedEventArgs> Changed;

        static void raise(object sender, ModifiedAction action, IFileSystemInfoExA entry, string oldParseName)
        {
            EventHandler<FileSystemChangedEventArgs> handler = Changed;
            if (handler != null) handler(sender, new FileSystemChangedEventArgs(action, entry, oldParseName));
        }

        public static void notify(object sender, ModifiedAction action, IFileSystemInfoExA entry) { raise(sender, action, entry, null); }
        public static void notifyCreated(object sender, IFileSystemInfoExA entry) { raise(sender, ModifiedAction.maAdded, entry, null); }
        public static void notifyDeleted(object sender, IFileSystemInfoExA entry) { raise(sender, ModifiedAction.maRemoved, entry, null); }
        public static void notifyChanged(object sender, IFileSystemInfoExA entry) { raise(sender, ModifiedAction.maChanged, entry, null); }
        public static void notifyRenamed(object sender, IFileSystemInfoExA entry, string oldParseName) { raise(sender, ModifiedAction.maChanged, entry, oldParseName); }
    }
}
