/*
 * Translation settings page. Its button runs AutoTranslate.exe with the current culture code and
 * "auto", and the UI thread waits for that process to exit. It then refreshes the languages data
 * provider and reloads the translation for that culture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using System.IO;
using System.IO.Tools;
using System.Diagnostics;
using System.Windows.Threading;


namespace Explorer.Pages.Settings
{
    /// <summary>
    /// Interaction logic for Translations.xaml
    /// </summary>
    public partial class Translations : UserControl
    {
        public Translations()
        {
            this.InitializeComponent();
        }
        public static void RunAndWait(string fileName, string param)
        {
            // Both the file name and the arguments are trimmed, so stray whitespace around either
            // is not passed to the process.
            ProcessStartInfo psi = new ProcessStartInfo(fileName.Trim(), param.Trim());
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo = psi;
            // Process.Start returns false when no new process was started, and then there is
            // nothing to wait for.
            if (p.Start()) p.WaitForExit();
            p.Dispose();

        }

        private void AutoTranslate_Click(object sender, RoutedEventArgs e)
        {
            string autoTranslate= System.IO.Path.Combine(App.AppDirectory, @"AutoTranslate.exe");
            string cultureCode = App.CultureCode;
            // For a culture code such as "fr-FR" the argument string is "fr-FR auto".
            RunAndWait(autoTranslate, cultureCode+" auto");

            ((ObjectDataProvider)FindResource("LanguagesInfo")).Refresh();

            App.loadTranslation(cultureCode);
        }
    }
}
