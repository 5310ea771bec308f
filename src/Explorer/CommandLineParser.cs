using System;
using System.IO;
using System.IO.Tools;
using System.Linq;
using System.Threading;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.SevenZip;
using NorvaVia.IO.COFE.SevenZip.Command;

namespace Explorer
{
    /// <summary>
    /// Runs the archive command a command line names, as the archive context menu starts the
    /// program: "NorvaVia.exe Test C:\a.zip", the command named after its command type, then the
    /// paths it acts on.
    /// </summary>
    public static class CommandLineParser
    {
        static readonly string[] commands = { "Compress", "Decompress", "DecompressSpecialDir", "Test", "Checkout" };
        static int running;

        /// <summary>
        /// Raised once the works of the command lines run so far have all finished (from the thread
        /// of the last one; at once when a command started none).
        /// </summary>
        public static event EventHandler WorksFinished;

        /// <summary>
        /// True when the line names a command, which is then run on the paths after it through the
        /// registered back-end's commands; false when it names none, so the caller opens the paths.
        /// </summary>
        public static bool Parse(string[] args)
        {
            if (args.Length < 2) return false;
            string name = commands.FirstOrDefault(c => string.Equals(c, args[0], StringComparison.InvariantCultureIgnoreCase));
            if (name == null) return false;
            IFileSystemInfoExA[] items = args.Skip(1).Select(a => (IFileSystemInfoExA)FileSystemInfoExA.FromStringParse(a)).ToArray();
            // Extract to: a folder named after the (first) archive, beside it.
            string specialDir = PathEx.Combine(items[0].Parent.ParseName, System.IO.Path.GetFileNameWithoutExtension(items[0].Name));
            CustomCommandExA command = null;
            if (DirectoryListerLibrary.Listers.OfType<SevenZipDirectoryLister>().Any())
                command = SevenZipCommands.GetCommand((SevenZipCommandType)Enum.Parse(typeof(SevenZipCommandType), name), items, specialDir);
            else if (DirectoryListerLibrary.Listers.OfType<ArchiveDirectoryLister>().Any())
                command = ArchiveCommands.GetCommand((ArchiveCommandType)Enum.Parse(typeof(ArchiveCommandType), name), items, specialDir);
            if (command == null) return false;
            // Each work the command spawns shows in a progress dialog (its result too) and is counted until it finishes.
            Interlocked.Increment(ref running);
            try
            {
                WorkSpawnerExA.WatchSpawn(() => command.ExecuteAction(items), work =>
                {
                    Interlocked.Increment(ref running);
                    ICustomProgressDialog dialog = DialogFactoryLibrary.NewProgressDialog();
                    if (dialog != null && work is ExAWorkBase)
                    {
                        ((ExAWorkBase)work).ProgressDialog = dialog;
                        dialog.ShowWindow();
                    }
                    work.WorkFinished += (o, e) => finished();
                });
            }
            finally { finished(); }
            return true;
        }

        static void finished()
        {
            EventHandler handler = WorksFinished;
            if (Interlocked.Decrement(ref running) == 0 && handler != null) handler(null, EventArgs.Empty);
        }
    }
}
