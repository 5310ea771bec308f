/*
 * Asks the user how to resolve overwrite conflicts raised by background jobs. RegisterEvents
 * subscribes to the overwrite events of both WorkSpawner and WorkSpawnerExA. Each handler converts
 * the source and destination entries into OverwriteInfo with the matching converter. It then shows
 * an OverwriteDialog on the UI thread and writes the user's choice back into the event arguments.
 */
using System.IO.Tools;
using NorvaVia.IO.COFE;
using System.IO;
using NorvaVia.Dialogs;
using System.Windows;
using System.Windows.Threading;
using System.Threading;


namespace Explorer
{
    public static class WorkOverwriteHandler
    {

        private static WorkOverwriteEventHandler overwriteDelegate;
        private static WorkOverwriteEventHandlerExA overwriteDelegateExA;
        
        /// <summary>
        /// Only file entries carry CRC and Length; for directories those fields keep their
        /// defaults.
        /// </summary>
        public static OverwriteInfo ExAToOverwriteInfo(IFileSystemInfoExA exA)
        {
            OverwriteInfo info = new OverwriteInfo();
            info.Name = exA.Name;
            info.Label = exA.Label;
            info.Path = exA.ParseName;

            if (exA is IFileInfoExA)
            {
                IFileInfoExA file = exA as IFileInfoExA;
                info.CRC = file.CRC;
                info.Length = file.Length;
            }
            return info;
        }

        /// <summary>
        /// This entry type gives no CRC, so only Length is copied for files, and Path comes from
        /// FullName instead of ParseName.
        /// </summary>
        public static OverwriteInfo ExToOverwriteInfo(FileSystemInfoEx ex)
        {
            OverwriteInfo info = new OverwriteInfo();
            info.Name = ex.Name;
            info.Label = ex.Label;
            info.Path = ex.FullName;

            if (ex is FileInfoEx)
            {
                FileInfoEx file = ex as FileInfoEx;
                info.Length = file.Length;
            }
            return info;
        }


        /// <summary>
        /// Each call adds another pair of handlers, so calling it twice would show every dialog
        /// twice.
        /// </summary>
        public static void RegisterEvents()
        {
            WorkSpawner.WorkOverwrite += new WorkOverwriteEventHandler((sender, args) =>
            {
                // Invoke is synchronous, so the job's thread waits until the dialog closes.
                // Overwrite, ApplyToAll or Cancel are therefore set before the event returns to
                // the job.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                new ThreadStart(delegate
                                {
                                    OverwriteDialog overwrite = new OverwriteDialog();
                                    overwrite.SourceFile = ExToOverwriteInfo(args.SrcEntry);
                                    overwrite.DestinationFile = ExToOverwriteInfo(args.DestEntry);
                                    overwrite.IsFolder = args.SrcEntry is DirectoryInfoEx;
                                    // A true or null dialog result takes the user's choices; false
                                    // marks the operation cancelled.
                                    if (overwrite.ShowDialog() ?? true)
                                    {
                                        args.Overwrite = overwrite.Overwrite;
                                        args.ApplyToAll = overwrite.ApplyAll;
                                    }
                                    else args.Cancel = true;                                    
                                })

                                );
            });
            WorkSpawnerExA.WorkOverwriteExA += new WorkOverwriteEventHandlerExA((sender, args) =>
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                new ThreadStart(delegate
                                {
                                    OverwriteDialog overwrite = new OverwriteDialog();
                                    overwrite.SourceFile = ExAToOverwriteInfo(args.SrcEntry);
                                    overwrite.DestinationFile = ExAToOverwriteInfo(args.DestEntry);
                                    // Same flow as the handler above, using the ExA entry types.
                                    overwrite.IsFolder = args.SrcEntry is IDirectoryInfoExA;
                                    if (overwrite.ShowDialog() ?? true)
                                    {
                                        args.Overwrite = overwrite.Overwrite;
                                        args.ApplyToAll = overwrite.ApplyAll;
                                    }
                                    else args.Cancel = true;
                                })

                                );
            });
        }
    }
}
