/*
 * Lists a folder, opening each archive in it as a directory through the 7-Zip lister, then
 * compresses the folder's files into an archive and extracts that archive again. Main builds each
 * command with SevenZipCommands.GetCommand and passes it to run. run executes the command and
 * polls the newest work until it leaves Ready or Working. The extract step relies on that wait,
 * since it parses the archive path only after compression has ended.
 */
using System;
using System.IO;
using System.IO.Tools;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.SevenZip;
using NorvaVia.IO.COFE.SevenZip.Command;

// Usage: COFEExample.exe <folder> — lists the folder and each archive in it, then compresses the
// folder's files into <folder>\example.7z and extracts that archive into <folder>\example.
class Program
{
    static void Main(string[] args)
    {
        // Both are registered before the path is parsed, so parsing and listing below go through
        // them.
        SevenZipDirectoryLister.Register();
        COFECustomCommandProvider.Register();
        var folder = (IDirectoryInfoExA)FileSystemInfoExA.FromStringParse(args[0]);
        foreach (IFileSystemInfoExA item in folder.GetFileSystemInfos("*"))
        {
            Console.WriteLine(item.Name);
            if (item is SevenZipInfoExA)
                foreach (IFileSystemInfoExA entry in ((IDirectoryInfoExA)item).GetFileSystemInfos("*", SearchOptionEx.AllDirectories))
                    Console.WriteLine("  " + entry.ParseName);
        }

        IFileInfoExA[] files = folder.GetFiles("*");
        // An empty folder ends the run here, before any archive is made.
        if (files.Length == 0) return;
        string archive = Path.Combine(folder.FullName, "example.7z");
        run(SevenZipCommands.GetCommand(SevenZipCommandType.CustomCompress, files, archive), new IFileSystemInfoExA[] { files[0] });
        var archiveEntry = new IFileSystemInfoExA[] { FileSystemInfoExA.FromStringParse(archive) };
        run(SevenZipCommands.GetCommand(SevenZipCommandType.DecompressSpecialDir, archiveEntry, Path.Combine(folder.FullName, "example")), archiveEntry);
    }

    /// <summary>Runs a command on items and waits for the work it starts.</summary>
    static void run(CustomCommandExA command, IFileSystemInfoExA[] items)
    {
        int last = WorkSpawner.Works.Count == 0 ? 0 : System.Linq.Enumerable.Max(WorkSpawner.Works.Keys);
        command.ExecuteAction(items);
        // The work with the highest key is taken to be the one just started. It is polled every
        // 100 ms, and any status other than Ready or Working ends the wait.
        IWork work = WorkSpawner.Works[System.Linq.Enumerable.Max(WorkSpawner.Works.Keys)];
        while (work.WorkStatus == WorkStatusType.Ready || work.WorkStatus == WorkStatusType.Working)
            System.Threading.Thread.Sleep(100);
        Console.WriteLine(work.Title + ": " + work.WorkResult);
    }
}
