/*
 * Tests the integrity of one or more archives with Cake3 as background work. The constructor
 * reduces the selected items to archive roots, mapping archive folders to the archive that holds
 * them and dropping other items. DoWork tests each archive in turn with its lister's Cakdir3. It
 * attaches progress, message and error handlers only around each test and stops at the first
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cake3;

namespace NorvaVia.IO.COFE
{
    public class ArchiveTestWork : ExAWorkBase
    {
        private ArchiveInfoExA[] archives;

        public ArchiveTestWork(int id, IFileSystemInfoExA[] items) : base(id,items)
        {
            List<ArchiveInfoExA> archiveList = new List<ArchiveInfoExA>();
            foreach (var item in items)
            {
                // An archive folder is replaced by its root archive, added once; items that are
                // neither are ignored.
                if (item is ArchiveInfoExA) archiveList.Add(item as ArchiveInfoExA);
                else if (item is ArchiveDirectoryInfoExA) 
                {
                    ArchiveInfoExA archive = CAKETools.getArchiveRoot(item as IVirtualDirectoryInfoExA);
                    if (!archiveList.Contains(archive)) archiveList.Add(archive);
                }
            }
            this.archives = archiveList.ToArray();
            // The first archive's root becomes the initial source, or the desktop when no archive
            // was found.
            if (archiveList.Count >= 1) this.CurrentSource = COFETools.getDirectoryRoot(archiveList[0], true);
            else this.CurrentSource = DirectoryInfoExA.DesktopDirectory;
            this.Title = COFETools.FormatString(HeaderMask, items);
        }

        protected override void attachProgressDialogEvents()
        {
            base.attachProgressDialogEvents();
            ProgressDialog.Header = "Test";
        }

        protected override void DoWork()
        {
            ReportStart();
            try
            {
                // Each archive gets a band of 100 progress units: with 3 archives the total is
                // 300, and the second at 40% reports 140. With none, the loop is skipped and OK is
                // reported at once.
                int totalProgress = archives.Length * 100;
                int currentBaseProgress = 0;
                ReportProgress(totalProgress, currentBaseProgress);
                Cake3.ProgressEventHandler progress = null;
                foreach (ArchiveInfoExA archive in archives)
                {
                    this.CurrentSource = archive;
                    Cakdir3 cakdir = ArchiveDirectoryLister.Instance.getCakdir(archive);
                    // Built once and shared; it reads currentBaseProgress when an event fires, so
                    // it follows the band of the archive being tested.
                    if (progress == null) progress = (sender, e) =>
                    {
                        if (string.IsNullOrEmpty(e.Filename)) ReportProgress(totalProgress, currentBaseProgress + e.Percent);
                        else ReportProgress(totalProgress, currentBaseProgress + e.Percent, e.Filename);
                    };
                    List<String> messages = new List<String>();
                    
                    MessageEventHandler messengerHandler = (sender, e) =>
                    { messages.Add(e.Message); };
                    ErrorEventHandler errorHandler = (o, e) =>
                    {
                        messages.Add(e.Error.ErrorDescription);
                    };
                    cakdir.OnMessage += messengerHandler;
                    cakdir.OnError += errorHandler;
                    cakdir.OnProgress += progress;
                    try
                    {
                        ReportProgress(archive.ParseName);
                        if (!cakdir.Test()) 
                        { 
                            // The last collected message, if any, becomes the failure reason, and
                            // the remaining archives are not tested.
                            ReportFailed(messages.Count > 0 ? messages[messages.Count - 1] : "Error when testing " + archive.Name); 
                            return; 
                        }
                        currentBaseProgress += 100;
                        ReportProgress(totalProgress, currentBaseProgress);
                    }
                    finally
                    {
                        // Handlers are removed even on failure or exception, so the shared Cakdir3
                        // keeps none from this work.
                        cakdir.OnMessage -= messengerHandler;
                        cakdir.OnError -= errorHandler;
                        cakdir.OnProgress -= progress;
                    }
                }
                ReportMessage("OK"); 
                ReportCompleted();
            }
            catch (Exception e)
            {
                // Any exception, including one from the lister, ends the work as failed with its
                // message.
                ReportFailed(e.Message);
            }
        }

        private readonly static string HeaderMask = "Test {0}";
    }
}
