using System;

namespace NorvaVia.IO.COFE
{
    /// <summary>
    /// Built only while the Cake3 archive lister (009 ArchiveDirectoryLister) is not in the build
    /// (Explorer.csproj's condition): App.OnStartup calls it when UseSevenZip is off.
    /// </summary>
    public static class ArchiveDirectoryLister
    {
        public static void Register()
        {
            throw new NotSupportedException("The Cake3 archive back-end is not in this build: set UseSevenZip.");
        }
    }
}
