/*
 * Prepares translations at startup: the language is loaded first, then the translation lookup is
 * handed to the menu-structure tools so the menu text they produce is translated.
 */
using System.Windows;

namespace CMEditor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            NorvaVia.Translation.TranslationTools.LoadLanguage();
            NorvaVia.ContextMenu.CustomMenuStructureTools.GetTranslateString = NorvaVia.Translation.TranslationTools.GetTranslateString;
        }
    }
}
