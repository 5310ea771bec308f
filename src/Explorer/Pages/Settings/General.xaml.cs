/*
 * Settings page whose only code-behind action clears the application cache when its button is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO.Tools;

namespace Explorer.Pages.Settings
{
    /// <summary>
    /// Interaction logic for General.xaml
    /// </summary>
    public partial class General : UserControl
    {
        public General()
        {
            this.InitializeComponent();

        }

        private void ClearCache_Click(object sender, RoutedEventArgs e)
        {
            App.ClearCache();
        }
    }
}
