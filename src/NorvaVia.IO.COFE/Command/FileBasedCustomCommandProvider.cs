/*
 * Base for command providers that offer archive commands on a selection of file-system items.
 * QueryCustomCommand is the entry point. It returns no commands when any item has the
 * LinkCollections attribute, when the selection is null or empty, or when a regular directory in
 * it is a Downloads, Pictures, Music or Videos folder. Otherwise it passes the whole selection to
 * the subclass's queryCommands. The static filters split a selection into the three file-based
 * kinds and everything else, and getOperationText uses them to name the operation after the
 * archive's extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvaVia.IO.COFE.Command
{
    using Texts = NorvaVia.Translation.Texts;
    public abstract class FileBasedCustomCommandProvider : ICustomCommandProviderExA
    {
        /// <summary>
        /// Subclasses build the actual commands here. It is only reached through QueryCustomCommand
        /// after its checks pass, so items is non-null and non-empty.
        /// </summary>
        protected abstract CustomCommandExA[] queryCommands(IFileSystemInfoExA[] items, out bool customMenuOnly, out string[] disabledItems);

        protected static string getOperationText(IFileSystemInfoExA[] items, string mask)
        {
            string description = Texts.strArchive;
            IVirtualFileSystemInfoExA[] vfiles = filterList(items, true, false, false);
            IVirtualFileSystemInfoExA[] vitems = filterList(items, true, true, true);
            IFileSystemInfoExA[] regularFiles = filterNonFileBasedList(items);
            // The extension is used only when the selection has at most one FileBasedInfoExA, at
            // least one file-based item of any kind, and no other items. For example, one archive
            // plus one ordinary file makes regularFiles.Length 1, so the generic Texts.strArchive
            // word stays.
            if ((vfiles.Length <= 1) && (vitems.Length > 0) && (regularFiles.Length == 0))
                description = System.IO.PathEx.GetExtension(COFETools.getDirectoryRoot(vitems[0], true).Name).TrimStart('.');

            // Only the first character is upper-cased, so a root named "backup.zip" gives "zip"
            // and then "Zip"; a root with no extension keeps Texts.strArchive.
            description = description == "" ? Texts.strArchive : Char.ToUpper(description[0]) + description.Substring(1);
            return string.Format(mask, description);
        }

        /// <summary>
        /// Sets five flags in one pass over items. RedirectDirectoryInfoExA entries are skipped
        /// entirely, so a selection made only of them leaves every flag false.
        /// </summary>
        protected void detectItems(IFileSystemInfoExA[] items, out bool hasFileBasedFS, out bool hasFolders, out bool hasSpFolders, out bool hasFiles, out bool hasArchiveItems)
        {
            hasFileBasedFS = false;
            hasFolders = false;
            hasFiles = false;
            hasArchiveItems = false;
            hasSpFolders = false;

            foreach (IFileSystemInfoExA f in items)
            {
                if (!(f is RedirectDirectoryInfoExA))
                {
                    // For each item only the first matching branch sets a flag. File-based kinds
                    // are tested before DirectoryInfoExA, and an item that matches none of the
                    // type tests counts as a file.
                    if ((f is FileBasedInfoExA) || (f is FileBasedDirectoryInfoExA))
                        hasFileBasedFS = true;
                    else if ((f is DirectoryInfoExA) && (((DirectoryInfoExA)f).DirectoryType == System.IO.DirectoryInfoEx.DirectoryTypeEnum.RegularDirectory))
                        hasFolders = true;
                    else if (f is IDirectoryInfoExA)
                        hasSpFolders = true;
                    else hasFiles = true;
                    // This test is separate from the chain above, so an item can set
                    // hasArchiveItems as well as one of the other flags.
                    if ((COFETools.IsFileBasedFS(f) && (((IFileBasedFS)f).RootFile is FileBasedInfoExA)) || (f is FileBasedFileInfoExA) || (f is FileBasedDirectoryInfoExA))
                        hasArchiveItems = true;
                }
            }
        }

        /// <summary>
        /// Keeps, in input order, the items whose kind has its flag set; for example (true, false,
        /// false) keeps only FileBasedInfoExA. The cast assumes each kept type implements
        /// IVirtualFileSystemInfoExA.
        /// </summary>
        public static IVirtualFileSystemInfoExA[] filterList(IFileSystemInfoExA[] items, bool includeFileBased, bool includeFileBasedDirectory, bool includeFileBasedFile)
        {
            List<IVirtualFileSystemInfoExA> vfiles = new List<IVirtualFileSystemInfoExA>();
            foreach (IFileSystemInfoExA f in items)
                if (((includeFileBased) && (f is FileBasedInfoExA)) ||
                (includeFileBasedDirectory && (f is FileBasedDirectoryInfoExA)) ||
                (includeFileBasedFile && (f is FileBasedFileInfoExA)))
                    vfiles.Add((IVirtualFileSystemInfoExA)f);
            return vfiles.ToArray();
        }

        /// <summary>
        /// Keeps exactly the items that filterList with all three flags true would drop, so the two
        /// results together split items.
        /// </summary>
        public static IFileSystemInfoExA[] filterNonFileBasedList(IFileSystemInfoExA[] items)
        {
            List<IFileSystemInfoExA> nonFileBased = new List<IFileSystemInfoExA>();
            foreach (IFileSystemInfoExA f in items)
                if (!((f is FileBasedInfoExA) ||
                (f is FileBasedDirectoryInfoExA) ||
                (f is FileBasedFileInfoExA)))
                    nonFileBased.Add(f);
            return nonFileBased.ToArray();
        }

        public CustomCommandExA[] QueryCustomCommand(IFileSystemInfoExA[] items, out bool customMenuOnly, out string[] disabledItems)
        {
            disabledItems = new string[] { };
            customMenuOnly = false;
            // This check runs before the null test, so a null items is replaced by an empty array
            // here instead of throwing.
            foreach (IFileSystemInfoExA f in items ?? new IFileSystemInfoExA[0])
                if ((f.COFEAttributes & COFEAttributes.LinkCollections) != 0)
                    return new CustomCommandExA[] { };

            if ((items != null) && (items.Length > 0))
            {
                IVirtualFileSystemInfoExA[] vfiles = filterList(items, true, false, false);
                IVirtualFileSystemInfoExA[] vdirectories = filterList(items, false, true, false);
                IVirtualFileSystemInfoExA[] vsfiles = filterList(items, false, false, true);
                IFileSystemInfoExA[] regularFiles = filterNonFileBasedList(items);

                bool hasSpecialDirectory = false;
                // Only non-file-based DirectoryInfoExA items are examined, and a single special
                // folder anywhere in the selection blocks every command.
                foreach (IFileSystemInfoExA fsi in regularFiles)
                    if (((fsi is DirectoryInfoExA)))
                        switch (((DirectoryInfoExA)fsi).DirectoryType)
                        {
                            case System.IO.DirectoryInfoEx.DirectoryTypeEnum.DownloadsDirectory:
                            case System.IO.DirectoryInfoEx.DirectoryTypeEnum.PicturesDirectory:
                            case System.IO.DirectoryInfoEx.DirectoryTypeEnum.MusicDirectory:
                            case System.IO.DirectoryInfoEx.DirectoryTypeEnum.VideosDirectory:
                                hasSpecialDirectory = true;
                                break;
                            default:
                                break;

                        }

                if (!hasSpecialDirectory)
                {
                    {
                        return queryCommands(items, out customMenuOnly, out disabledItems);
                    }
                }
            }
            return new CustomCommandExA[] { };
        }

        /// <summary>
        /// Always returns an empty array, whatever work is passed.
        /// </summary>
        public CustomCommandWork[] QueryCustomCommand(System.IO.Tools.IWork work)
        {

            return new CustomCommandWork[]{
            };
        }

    }
}
