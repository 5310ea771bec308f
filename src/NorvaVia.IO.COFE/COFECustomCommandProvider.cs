/*
 * Adds to CustomCommandProviderLibrary the command provider for each of the two archive listers,
 * but only for a lister already in DirectoryListerLibrary, so Register must run after those
 * listers are registered.
 */
using System.Linq;
using NorvaVia.IO.COFE.SevenZip;
using NorvaVia.IO.COFE.SevenZip.Command;

namespace NorvaVia.IO.COFE
{
    /// <summary>Registers the command providers of the archive listers registered so far.</summary>
    public static class COFECustomCommandProvider
    {
        public static void Register()
        {
            if (DirectoryListerLibrary.Listers.Contains(SevenZipDirectoryLister.Instance))
                CustomCommandProviderLibrary.Register(SevenZipCustomCommandProvider.Instance);
            if (DirectoryListerLibrary.Listers.Contains(ArchiveDirectoryLister.Instance))
                CustomCommandProviderLibrary.Register(ArchiveCustomCommandProvider.Instance);
        }
    }
}
