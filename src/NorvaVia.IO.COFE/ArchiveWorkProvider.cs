/*
 * Hands out archive-specific work items: a discovery work for an archive source, a transfer work
 * into an archive destination, and custom works chosen by name. Each query checks the entry's type
 * first and returns null when it is neither an ArchiveInfoExA nor an ArchiveDirectoryInfoExA, or
 * when the work name is not known.
 */
using System;
using NorvaVia.Translation;
using NorvaVia.IO.COFE.Command;
using System.IO.Tools;
namespace NorvaVia.IO.COFE
{
    public class ArchiveWorkProvider : ICustomWorkProviderExA
    {
        public IDiscoverWork QueryDiscoverWork(IFileSystemInfoExA source)
        {
            // Both the archive file itself and folders inside it qualify, so discovery can start
            // at any level of an archive.
            if ((source is ArchiveDirectoryInfoExA) || (source is ArchiveInfoExA))
            {
                var workItem = new ArchiveDiscoverWork(-1);
                workItem.SourceEntry = source;
                return workItem;
            }
            else
                return null;
        }
        public ITransferWork QueryTransferWork(IDirectoryInfoExA dest, TransferMode transferMode)
        {
            if (dest is ArchiveDirectoryInfoExA || dest is ArchiveInfoExA)
            {
                // The transfer work keeps the destination and mode, but its sources are assigned
                // later by whoever runs it.
                var workItem = new ArchiveTransferWork(-1);
                workItem.Destination = dest;
                workItem.TransferMode = transferMode;
                return workItem;
            }
            else
                return null;
        }
        public IExAWork QueryCustomWork(int id, string workName, IFileSystemInfoExA[] items)
        {
            // Matching is case-insensitive, so "Test" and "TEST" both select the test work; a null
            // workName throws here rather than returning null.
            switch (workName.ToLower()) 
            {
                case "test":
                    return new ArchiveTestWork(id, items);
            }
            return null;
        }
        /// <summary>
        /// Shared instance; the provider has no fields, so one object serves every caller.
        /// </summary>
        internal static ArchiveWorkProvider Instance = new ArchiveWorkProvider();
    }
}
