/*
 * Exposes one shared WPF routed UI command, displayed as "New Folder", for bindings and inputs.
 */
using System.Windows.Input;
using System.Windows.Controls;

namespace NorvaVia.UserControls.Tools {
    public static class UserControlCommands {
        /// <summary>
        /// The command is registered under the name "NewFolder" with this class as its owner type.
        /// </summary>
        public static RoutedUICommand NewFolderCommand = 
            new RoutedUICommand("New Folder", "NewFolder", typeof(UserControlCommands));
    }
}
