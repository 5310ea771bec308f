/*
 * Holds the folder browser's bindable state: the current directory, the selected entries and a
 * path string derived from both. Setting either object property raises its own change notice and
 * then recomputes the string. Writing the string parses it back into a directory. Notices reuse
 * event-argument objects built once.
 */
using Cinch;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace NorvaVia.IO.COFE.Dialogs.ViewModel
{
    public class FolderBrowserDialogViewModel : ViewModelBase
    {      
        #region Fields

        private IDirectoryInfoExA _currentDirectory;
        private string _currentDirectoryString;
        private IList<IFileSystemInfoExA> _selectedEntries;

        /// <summary>
        /// One selected entry gives that entry's ParseName, while zero or several give the current
        /// directory's. Nothing is updated while CurrentDirectory is null.
        /// </summary>
        private void updateCurrentDirectoryStringInternally()
        {
            if (CurrentDirectory == null) return;
            if (SelectedEntries != null && SelectedEntries.Count == 1)
                _currentDirectoryString = SelectedEntries[0].ParseName;
            else
                _currentDirectoryString = CurrentDirectory.ParseName;
            NotifyPropertyChanged(currentDirectoryStringChangeArgs);
        }

        public IDirectoryInfoExA CurrentDirectory
        {
            get { return _currentDirectory; }
            set
            {
                _currentDirectory = value;
                NotifyPropertyChanged(currentDirectoryChangeArgs);

                updateCurrentDirectoryStringInternally();
            }
        }

        public string CurrentDirectoryString
        {
            get { return _currentDirectoryString; }
            set
            {
                IDirectoryInfoExA dir = null;
                // A missing path (FileNotFoundException) or one naming a file leaves dir null.
                // Other parsing exceptions propagate.
                try { dir = FileSystemInfoExA.FromStringParse(value) as IDirectoryInfoExA; }
                catch (FileNotFoundException) { }
                // On success, the string is recomputed, so while one entry stays selected it shows
                // that entry rather than the typed text. On failure, re-announcing the unchanged
                // field makes the bound textbox revert.
                if (dir != null) CurrentDirectory = dir;
                else
                    //set back
                    NotifyPropertyChanged(currentDirectoryStringChangeArgs);
            }
        }

        public IList<IFileSystemInfoExA> SelectedEntries
        {
            get { return _selectedEntries; }
            set
            {
                _selectedEntries = value;                
                NotifyPropertyChanged(selectedEntriesChangeArgs);

                updateCurrentDirectoryStringInternally();
            }
        }
        #endregion



        #region PropertyChangedEventArgs
        private static readonly PropertyChangedEventArgs currentDirectoryChangeArgs = ObservableHelper.CreateArgs<FolderBrowserDialogViewModel>(x => x.CurrentDirectory);
        private static readonly PropertyChangedEventArgs currentDirectoryStringChangeArgs = ObservableHelper.CreateArgs<FolderBrowserDialogViewModel>(x => x.CurrentDirectoryString);
        private static readonly PropertyChangedEventArgs selectedEntriesChangeArgs = ObservableHelper.CreateArgs<FolderBrowserDialogViewModel>(x => x.SelectedEntries);
        
        #endregion
    }
}
