using System;
using System.IO;
using System.Windows.Input;
using NorvaVia.IO.COFE.UserControls.Model;

namespace NorvaVia.IO.COFE.UserControls
{
    /// <summary>
    /// Commands on the selected entries that every file view shares: refresh the current
    /// directory, rename the selected entry.
    /// </summary>
    public class SharedCommands
    {
        /// <summary>
        /// getSelected gives the selected entries, getCurrentDirectory the directory shown and
        /// getMousePosition the cursor in screen coordinates; each is read when a command runs.
        /// </summary>
        public void SetupCommands(Func<ExAModel[]> getSelected, Func<DirectoryModel> getCurrentDirectory,
            Func<System.Drawing.Point> getMousePosition)
        {
            RefreshCommand = new SimpleRoutedCommand(NavigationCommands.Refresh)
            {
                ExecuteDelegate = delegate(object x) { getCurrentDirectory().EmbeddedEntry.Refresh(); }
            };

            // Renames one selected entry on disk to the name typed in the input dialog.
            RenameCommand = new SimpleRoutedCommand(new RoutedUICommand("Rename", "Rename", typeof(SharedCommands)))
            {
                CanExecuteDelegate = delegate(object x) { return getSelected().Length == 1; },
                ExecuteDelegate = delegate(object x)
                {
                    IFileSystemInfoExA entry = getSelected()[0].EmbeddedEntry;
                    var dialog = DialogFactoryLibrary.NewInputDialog();
                    dialog.Message = "Rename";
                    dialog.Input = entry.Name;
                    if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || dialog.Input == entry.Name) return;
                    string target = Path.Combine(Path.GetDirectoryName(entry.FullName), dialog.Input);
                    if (entry is IDirectoryInfoExA) Directory.Move(entry.FullName, target);
                    else File.Move(entry.FullName, target);
                    getCurrentDirectory().EmbeddedEntry.Refresh();
                }
            };
        }

        public virtual SimpleRoutedCommand RefreshCommand { get; set; }

        public virtual SimpleRoutedCommand RenameCommand { get; set; }
    }
}
