/*
 * Connects a Cakdir3 archive job to a progress dialog for an add, extract or test run, and then
 * shows the dialog. The constructor attaches event handlers that copy the file name and item
 * counts into the dialog as the job runs. It then sets the title, header and message text for the
 * chosen mode. An error sets a flag, so that later progress events leave the error text in
 * SubMessage.
 */
using System.Collections.Generic;
using System.IO;
using Cake3;
using System.IO.Tools;

namespace NorvaVia.IO.COFE.Archive
{
    internal class ArchiveProgressInterface
    {
        public enum CakdirWorkMode { cwmAdd, cwmTest, cwmExtract }

        /// <summary>
        /// The handlers are attached in this constructor, so events that c3 raises before the
        /// constructor runs do not reach the dialog.
        /// </summary>
        public ArchiveProgressInterface(Cakdir3 c3, ICustomProgressDialog progressInterface, CakdirWorkMode workMode)
        {
            {
                // Both handlers capture this flag. Once OnError sets it, it stays true, so Source
                // and the counts keep updating but SubMessage keeps the error.
                bool hasError = false;
                c3.OnProgress += delegate(object sender, ProgressEventArgs e)
                {
                    progressInterface.Source = e.Filename;
                    progressInterface.TotalItems = e.Total;
                    progressInterface.ItemsCompleted = e.Completed;
                    if (!hasError)
                        progressInterface.SubMessage = e.Filename;

                };
                c3.OnError += delegate(object sender, Cake3.ErrorEventArgs e)
                {
                    progressInterface.SubMessage = string.Format("{1}", e.Error.ErrorCode, e.Error.ErrorDescription);
                    hasError = true;
                };
            }
            string sourcePath = ""; string sourceText = ""; string targetPath = ""; string targetText = "";
            switch (workMode)
            {
                case CakdirWorkMode.cwmAdd:
                    sourcePath = c3.AddOptions.baseFolder; sourceText = Utils.ExtractFileName(sourcePath);
                    targetPath = c3.ArchiveName; targetText = Utils.ExtractFileName(targetPath);
                    progressInterface.Title = targetText;
                    progressInterface.Header = string.Format("Compressing {0} Items", c3.AddOptions.addFile.Length);
                    progressInterface.Message = string.Format("from [b]{0}[/b] to [b]{1}[/b]", sourceText, targetText);
                    break;
                case CakdirWorkMode.cwmExtract:
                    sourcePath = c3.ArchiveName; sourceText = Utils.ExtractFileName(sourcePath);
                    // For extraction the target is a folder, so it is passed through
                    // Utils.RemoveSlash before its name is taken for the title.
                    targetPath = c3.ExtractOptions.extractFolder; targetText = Utils.ExtractFileName(Utils.RemoveSlash(targetPath));

                    progressInterface.Title = targetText;
                    progressInterface.Header = string.Format("Decompressing {0} Items", c3.ExtractOptions.extractItem.Length);
                    progressInterface.Message = string.Format("from [b]{0}[/b] to [b]{1}[/b]", sourceText, targetText);
                    break;
                case CakdirWorkMode.cwmTest:
                    sourcePath = c3.ArchiveName; sourceText = Utils.ExtractFileName(sourcePath);
                    targetPath = c3.ArchiveName; targetText = Utils.ExtractFileName(targetPath);
                    // When the listed count is zero, List("*") is called first, so the header
                    // count is read after a listing.
                    if (c3.Archive_Contents.TotalCount == 0)
                        c3.List("*");
                    progressInterface.Title = sourceText;
                    progressInterface.Header = string.Format("Testing {0} Items", c3.Archive_Contents.TotalCount);
                    progressInterface.Message = string.Format("in [b]{0}[/b]", sourceText, targetText);
                    break;
            }
            // These are set after the switch. For a workMode outside the three cases, they stay
            // empty strings.
            progressInterface.Source = sourcePath;
            progressInterface.Target = targetPath;
            // The window is shown last, after the handlers are wired and all the text is set.
            progressInterface.ShowWindow();
        }
    }
    
}
