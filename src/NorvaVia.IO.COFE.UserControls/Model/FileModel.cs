using System;
using System.ComponentModel;
using Cinch;

using System.Windows.Controls;
using NorvaVia.IO;
using System.Windows;
using System.IO;

namespace NorvaVia.IO.COFE.UserControls.Model
{
    /// <summary>
    /// Contains and manages information about a file.
    /// </summary>
    public class FileModel : ExAModel
    {
        private long length = 0;

        /// <summary>
        /// Gets and sets the size in bytes of the current file.
        /// </summary>
        /// <returns>Returns a 64-bit file size.</returns>
        public long Length
        {
            get { return this.length; }
            set { this.length = value; NotifyPropertyChanged(lengthChangeArgs); }
        }



        static PropertyChangedEventArgs lengthChangeArgs = ObservableHelper.CreateArgs<FileModel>(x => x.Length);

        public FileModel(IFileInfoExA file) : base(file)
        {
            // Sets the field rather than the property, so construction raises no change
            // notification.
            this.length = file.Length;
            // Case is ignored, so "A.LNK" also counts as a shortcut.
            if (file.Name.EndsWith(".lnk", StringComparison.CurrentCultureIgnoreCase))
                this.EntryType = EntryType.File | EntryType.Link;
            else
                this.EntryType = EntryType.File;
            // Redirect is added onto the flags set above, so this check must come after them.
            if (file is WrapFileSystemInfoExA)
                this.EntryType |= EntryType.Redirect;
        }
    }
}
