/*
 * Maps 7-Zip entries to work objects. It returns discover work for a 7-Zip directory or archive
 * source, transfer work for such a destination, and test work chosen by name; anything else gets
 * null. Discover and transfer works are created with id -1, while custom work uses the caller's
 * id.
 */
using System;
using NorvaVia.IO.COFE.Work;
using NorvaVia.IO.COFE.SevenZip.Work;
using NorvaVia.IO.COFE.Command;
using System.IO.Tools;

namespace NorvaVia.IO.COFE.SevenZip
{
    public class SevenZipWorkProvider : ICustomWorkProviderExA
    {
        internal static SevenZipWorkProvider Instance = new SevenZipWorkProvider();
        public IDiscoverWork QueryDiscoverWork(IFileSystemInfoExA source)
        {
            if (source is SevenZipDirectoryInfoExA || source is SevenZipInfoExA)
            {
                return new SevenZipDiscoverWork(-1) { SourceEntry = source };
            }
            else return null;
        }

        public ITransferWork QueryTransferWork(IDirectoryInfoExA dest, TransferMode transferMode)
        {
            if (dest is SevenZipDirectoryInfoExA || dest is SevenZipInfoExA)
            {
                return new SevenZipTransferWork(-1) { Destination = dest, TransferMode = transferMode };
            }
            else return null;
        }

        #region ICustomWorkProviderEx Members

        public IExAWork QueryCustomWork(int id, string workName, IFileSystemInfoExA[] items)
        {
            // The lowercasing makes "Test" and "TEST" match; a null workName throws here.
            switch (workName.ToLower())
            {
                case "test":

                    return new SevenZipTestWork(id, items);
                default:

                    break;
            }

            return null;
        }

        #endregion     
    }
}
