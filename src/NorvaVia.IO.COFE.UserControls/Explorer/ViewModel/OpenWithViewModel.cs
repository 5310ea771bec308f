/*
 * Gathers the programs offered to open one file from whoever subscribes to a static event, then
 * starts the chosen one. The constructor raises the event once with new args, and each handler
 * appends to ReturnList. That list becomes Items; with no subscribers it is empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NorvaVia.UserControls;

namespace NorvaVia.IO.COFE.UserControls.ViewModel
{
    public class QueryOpenWithInfoEventArgs : EventArgs
    {
        public QueryOpenWithInfoEventArgs(IFileInfoExA fileInfo)
        {
            FileInfo = fileInfo;
            ReturnList = new List<OpenWithInfo>();
        }

        public IFileInfoExA FileInfo { get; private set; }
        public List<OpenWithInfo> ReturnList { get; private set; }
    }

    /// <summary>
    /// The "Open with" entries of a file: every handler of OnQueryOpenWithInfo adds its own.
    /// </summary>
    public class OpenWithViewModel : RootModelBase
    {
        /// <summary>
        /// Static, so the handlers serve every instance; subscribing later does not change
        /// instances already built.
        /// </summary>
        public static event EventHandler<QueryOpenWithInfoEventArgs> OnQueryOpenWithInfo;

        public OpenWithViewModel(IFileInfoExA fileInfo)
        {
            FileInfo = fileInfo;
            QueryOpenWithInfoEventArgs args = new QueryOpenWithInfoEventArgs(fileInfo);
            // Copied to a local before the null check, so the event read for the check is the one
            // invoked.
            EventHandler<QueryOpenWithInfoEventArgs> handler = OnQueryOpenWithInfo;
            if (handler != null)
                handler(this, args);
            Items = args.ReturnList;
        }

        public IFileInfoExA FileInfo { get; private set; }
        public List<OpenWithInfo> Items { get; private set; }

        public void Open(OpenWithInfo info)
        {
            // The path is quoted so a name with spaces stays one argument.
            Process.Start(info.OpenCommand, "\"" + FileInfo.FullName + "\"");
        }
    }
}
