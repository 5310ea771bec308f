using System.Windows.Input;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using NorvaVia.UserControls.Tools;

namespace NorvaVia.IO.COFE.UserControls
{
    public static class ExplorerCommands
    {
        /// <summary>
        /// Bookmarks the directory given as parameter, or removes its bookmark; the window handles
        /// it (the Explorer's toolbar only shows the state).
        /// </summary>
        public static readonly RoutedUICommand ToggleBookmark = new RoutedUICommand("Bookmark", "ToggleBookmark", typeof(ExplorerCommands));
    }

    public static class FileListCommands
    {
        /// <summary>
        /// The same command as UserControlCommands.NewFolderCommand; the Explorer makes a new
        /// folder in its current directory.
        /// </summary>
        public static RoutedUICommand NewFolder { get { return UserControlCommands.NewFolderCommand; } }
    }
}

namespace NorvaVia.IO.COFE.UserControls.ViewModel
{
    /// <summary>
    /// A toolbar button running a routed command from the toolbar.
    /// </summary>
    public class RoutedUICommandItemViewModel : CommandItemViewModel
    {
        private RoutedUICommand _command;

        public RoutedUICommandItemViewModel(RootModelBase rootModel, RoutedUICommand command)
        {
            RootModel = rootModel;
            _command = command;
            HeaderText = command.Text;
            IsEnabled = true;
        }

        public RootModelBase RootModel { get; private set; }
        public override ICommand Command { get { return _command; } }
    }
}
