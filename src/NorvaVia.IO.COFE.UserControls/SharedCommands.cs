using System;
using NorvaVia.IO.COFE.UserControls.Model;

namespace NorvaVia.IO.COFE.UserControls
{
    /// <summary>
    /// The commands that every file view shares (refresh, rename); the views that have them set their own.
    /// </summary>
    public class SharedCommands
    {
        /// <summary>
        /// Called by the views with their selection, directory and cursor; it builds no command, as
        /// nothing registers the shared ones.
        /// </summary>
        public void SetupCommands(Func<ExAModel[]> getSelected, Func<DirectoryModel> getCurrentDirectory,
            Func<System.Drawing.Point> getMousePosition)
        {
        }

        public virtual SimpleRoutedCommand RefreshCommand { get; set; }

        public virtual SimpleRoutedCommand RenameCommand { get; set; }
    }
}
