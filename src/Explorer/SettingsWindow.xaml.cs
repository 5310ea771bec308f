/*
 * Settings dialog whose close command reports success to the caller; any close persists open-with
 * choices and refreshes logging first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Explorer
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>

    public partial class SettingsWindow : System.Windows.Window
    {
        public SettingsWindow()
        {

            InitializeComponent();
        }



        /// <summary>
        /// Setting DialogResult closes a window opened with ShowDialog and makes that call return
        /// true.
        /// </summary>
        void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = true;
        }


        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            UserOpenWithInfoHandler.Save();
            Tools.LoggerHelper.UpdateLogFactory();
            base.OnClosing(e);
        }
    }
}
