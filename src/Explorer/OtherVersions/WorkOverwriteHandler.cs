/*
 * Converts the two file-entry types into OverwriteInfo and hooks overwrite prompts for both work
 * spawners. Each handler runs synchronously on the UI dispatcher, shows an OverwriteDialog, and
 * writes the user's choice or a cancel back into the event args. The raising thread waits until
 * that is done. Each call to RegisterEvents adds one more handler per event, so repeated calls
 * show repeated dialogs.
 */
using System.IO.Tools;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using NorvaVia.Dialogs;
using System.IO;

namespace Explorer
{
    public static class WorkOverwriteHandler
    {
        public static OverwriteInfo ExAToOverwriteInfo(NorvaVia.IO.COFE.IFileSystemInfoExA exA)
        {
            OverwriteInfo info = new OverwriteInfo();
            info.Name= exA.Name;
            info.Label= exA.Label;
            info.Path= exA.ParseName;
            // Only file entries carry CRC and Length; for directories these stay at their
            // defaults.
            if (exA is NorvaVia.IO.COFE.IFileInfoExA)
            {
                NorvaVia.IO.COFE.IFileInfoExA fileExA = exA as NorvaVia.IO.COFE.IFileInfoExA; 
                info.CRC = fileExA.CRC;
                info.Length = fileExA.Length;
            }
            return info;
        }
        public static OverwriteInfo ExToOverwriteInfo(FileSystemInfoEx ex)
        {
            OverwriteInfo info = new OverwriteInfo();
            info.Name = ex.Name;
            info.Label = ex.Label;
            info.Path = ex.FullName;
            // This entry type supplies no CRC, so only Length is copied for files.
            if (ex is FileInfoEx)
            {
                FileInfoEx fileEx = ex as FileInfoEx;
                info.Length= fileEx.Length;
            }
            return info;
        }


        public static void RegisterEvents()
        {
            WorkSpawner.WorkOverwrite += new WorkOverwriteEventHandler((object sender, WorkOverwriteEventArgs args) =>
            {
                // Invoke rather than BeginInvoke blocks the raising thread until the dialog
                // closes, so Overwrite, ApplyToAll or Cancel are set before the spawner reads
                // them.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    OverwriteDialog dialog = new OverwriteDialog();
                    dialog.SourceFile = ExToOverwriteInfo(args.SrcEntry);
                    dialog.DestinationFile = ExToOverwriteInfo(args.DestEntry);
                    dialog.IsFolder = args.SrcEntry is DirectoryInfoEx;
                    // A null result counts as acceptance; only an explicit false sets Cancel.
                    if (dialog.ShowDialog() ?? true)
                    {

                        args.Overwrite = dialog.Overwrite;
                        args.ApplyToAll = dialog.ApplyAll;
                    }
                    else
                        args.Cancel = true;
                }));
            });
            NorvaVia.IO.COFE.WorkSpawnerExA.WorkOverwriteExA += new NorvaVia.IO.COFE.WorkOverwriteEventHandlerExA((object sender, NorvaVia.IO.COFE.WorkOverwriteEventArgsExA args) =>
                {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    OverwriteDialog dialog = new OverwriteDialog();
                    dialog.SourceFile = ExAToOverwriteInfo(args.SrcEntry);
                    dialog.DestinationFile = ExAToOverwriteInfo(args.DestEntry);
                    dialog.IsFolder = args.SrcEntry is NorvaVia.IO.COFE.IDirectoryInfoExA;
                    if (dialog.ShowDialog() ?? true)
                    {

                        args.Overwrite = dialog.Overwrite;
                        args.ApplyToAll = dialog.ApplyAll;
                    }
                    else
                        args.Cancel = true;
                }));
            }        );
        }
    }
}
