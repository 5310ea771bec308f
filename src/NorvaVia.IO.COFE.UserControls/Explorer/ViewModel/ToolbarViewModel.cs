using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Cinch;

namespace NorvaVia.IO.COFE.UserControls.ViewModel
{
    /// <summary>
    /// A toolbar button: its text and the command it runs; a temporary item is one a caller
    /// added for this listing only.
    /// </summary>
    public abstract class CommandItemViewModel : ViewModelBase
    {
        public string HeaderText { get; set; }
        public bool IsTemporary { get; set; }
        public bool IsEnabled { get; set; }
        public abstract ICommand Command { get; }
        public virtual object CommandParameter { get { return null; } }
    }

    /// <summary>
    /// A custom command of CustomCommandProviderLibrary, run on the items it was queried for.
    /// </summary>
    public class CustomCommandItemViewModel : CommandItemViewModel, ICommand
    {
        private IFileSystemInfoExA[] _items;

        public CustomCommandItemViewModel(CustomCommandExA command, IFileSystemInfoExA[] items)
        {
            CustomCommand = command;
            _items = items;
            HeaderText = command.Caption;
            IsEnabled = true;
        }

        public CustomCommandExA CustomCommand { get; private set; }
        public override ICommand Command { get { return this; } }

        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) { return IsEnabled && CustomCommand.ExecuteAction != null; }
        /// <summary>Takes the progress of the works the command spawns.</summary>
        public ProgressRoutedEventHandler ProgressEventHandler { get; set; }
        public void Execute(object parameter) { ProgressRoutedEventArgs.ReportWorks(() => CustomCommand.ExecuteAction(_items), ProgressEventHandler); }
    }

    /// <summary>
    /// The toolbar's items: those the poll handlers added, then (unless a handler turned it off)
    /// the toolbar commands CustomCommandProviderLibrary gives for the selection, or for the
    /// current directory when nothing is selected. IsBookmarked is the current directory's
    /// bookmark state.
    /// </summary>
    public class ToolbarViewModel : RootModelBase
    {
        private bool _isBookmarked;

        static PropertyChangedEventArgs currentDirectoryChangeArgs = ObservableHelper.CreateArgs<ToolbarViewModel>(x => x.CurrentDirectory);
        static PropertyChangedEventArgs isBookmarkedChangeArgs = ObservableHelper.CreateArgs<ToolbarViewModel>(x => x.IsBookmarked);

        public ToolbarViewModel()
        {
            Items = new ObservableCollection<CommandItemViewModel>();
        }

        public ObservableCollection<CommandItemViewModel> Items { get; private set; }
        /// <summary>Takes the progress of the works the custom commands spawn.</summary>
        public ProgressRoutedEventHandler ProgressEventHandler;
        public IDirectoryInfoExA CurrentDirectory { get; private set; }
        public bool IsBookmarked { get { return _isBookmarked; } }

        public void Update(IDirectoryInfoExA currentDirectory, IList<IFileSystemInfoExA> selection, bool pollCustomCommands,
            IEnumerable<CommandItemViewModel> extraItems, Func<IDirectoryInfoExA, bool> isBookmarked)
        {
            CurrentDirectory = currentDirectory;
            Items.Clear();
            foreach (CommandItemViewModel item in extraItems)
                Items.Add(item);
            if (pollCustomCommands)
            {
                IFileSystemInfoExA[] items = selection != null && selection.Count > 0 ? new List<IFileSystemInfoExA>(selection).ToArray() :
                    currentDirectory != null ? new IFileSystemInfoExA[] { currentDirectory } : new IFileSystemInfoExA[0];
                bool customMenuOnly;
                string[] disabledItems;
                foreach (CustomCommandExA command in CustomCommandProviderLibrary.QueryCustomCommand(items, out customMenuOnly, out disabledItems))
                    // A caption ending in "---" is a separator of the context menu, not a button.
                    if ((command.CommandType & CustomCommandType.ctToolbar) != 0 && command.Caption.Split('\\').Last() != "---")
                        Items.Add(new CustomCommandItemViewModel(command, items) { IsEnabled = Array.IndexOf(disabledItems, command.Caption) < 0, ProgressEventHandler = ProgressEventHandler });
            }
            _isBookmarked = currentDirectory != null && isBookmarked != null && isBookmarked(currentDirectory);
            NotifyPropertyChanged(currentDirectoryChangeArgs);
            NotifyPropertyChanged(isBookmarkedChangeArgs);
        }
    }
}
