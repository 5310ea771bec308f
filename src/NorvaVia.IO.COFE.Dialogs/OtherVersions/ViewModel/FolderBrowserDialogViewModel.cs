/*
 * Holds the folder browser's current directory, its selected entries and a display string derived
 * from them, and raises a change notice for each. Setting CurrentDirectory or SelectedEntries
 * recomputes the string. Setting the string parses it, and when the text names a directory it goes
 * through CurrentDirectory, which then replaces the text with that directory's label.
 */
using System.Collections.Generic;
using Cinch;
using NorvaVia.IO.COFE.UserControls;
using System.Windows;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using NorvaVia.IO.COFE.UserControls.Model;
using System.ComponentModel;
using NorvaVia.IO.COFE.UserControls.Model.Utility;
namespace NorvaVia.IO.COFE.Dialogs.ViewModel
{
    public class FolderBrowserDialogViewModel : Cinch.ViewModelBase
    {
        private IDirectoryInfoExA _currentDirectory;
        private string _currentDirectoryString;
        private IList<IFileSystemInfoExA> _selectedEntries = null;

        private void updateCurrentDirectoryStringInternally()
        {
            // With no directory, the string stays unchanged even when the selection changes.
            if (CurrentDirectory == null) return;
            // With one selected entry labelled "Photos", the string becomes "Photos". With zero or
            // two selected, it becomes the current directory's label.
            if (SelectedEntries != null && SelectedEntries.Count == 1)
                _currentDirectoryString = SelectedEntries[0].Label;
            else
                _currentDirectoryString = CurrentDirectory.Label;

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
                IDirectoryInfoExA directoryModel = FileSystemInfoExA.FromStringParse(value) as IDirectoryInfoExA;
                // When the text does not parse to a directory, only a change notice is raised, so
                // bindings read back the previous string.
                if (directoryModel != null)
                {
                    CurrentDirectory = directoryModel;
                }
                else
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




        /// <summary>
        /// PropertyChangeEvent Args
        /// </summary>
        static private PropertyChangedEventArgs currentDirectoryChangeArgs;
        static private PropertyChangedEventArgs currentDirectoryStringChangeArgs;
        static private PropertyChangedEventArgs selectedEntriesChangeArgs;
        /// <summary>
        /// Each event-args object is built once and reused for every notification of its property.
        /// </summary>
        static FolderBrowserDialogViewModel()
        {
            currentDirectoryChangeArgs = ObservableHelper.CreateArgs<FolderBrowserDialogViewModel>(x => x.CurrentDirectory);
            currentDirectoryStringChangeArgs = ObservableHelper.CreateArgs<FolderBrowserDialogViewModel>(x => x.CurrentDirectoryString);
            selectedEntriesChangeArgs = ObservableHelper.CreateArgs<FolderBrowserDialogViewModel>(x => x.SelectedEntries);
        }
    }
}
