/*
 * Settings dialog whose Close command sets DialogResult to true, which closes a window shown with
 * ShowDialog. Closing by any route saves the user open-with list first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Explorer
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            this.InitializeComponent();
        }

        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            UserOpenWithInfoHandler.Save();
            base.OnClosing(e);
        }
    }
}
