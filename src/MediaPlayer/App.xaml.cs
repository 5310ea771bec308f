/*
 * Reads one flag from the application's XML config file at startup to choose between two archive
 * listers, registers the chosen one, and records an optional directory passed on the command line.
 * The static fields expose the executable path, its folder and version strings. StartupDirectory
 * is set here and read later by MainWindow when its template is applied, where null means the
 * desktop is shown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Annotations.Storage;
using NorvaVia.IO.COFE.SevenZip;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.UserControls;
using System.Xml.XPath;

namespace MediaPlayer
{
    public partial class App : Application
    {

        public static IDirectoryInfoExA StartupDirectory = null;
        public static string AppPath = Process.GetCurrentProcess().MainModule.FileName;
        public static string AppDirectory = Path.GetDirectoryName(AppPath);
        public static System.Version version = Assembly.GetExecutingAssembly().GetName().Version;
        public static string strFullVersion = string.Format("{0}.{1}.{2}.{3}",
                version.Major, version.Minor, version.Build, version.MinorRevision);
        public static string strShortVersion = string.Format("{0}{1}.{2}.{3}",
                version.Major, version.Minor, version.Build, version.MinorRevision);
        
        
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // 7zip enables archive peeking and expanding.
            bool useSevenzip = true;
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Norvavia51.exe.config");
            // On runtime major version 4 or later the Norvavia52 file is read instead.
            if (Environment.Version.Major >= 4) configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Norvavia52.exe.config");

            if (File.Exists(configPath))
            {
                XPathDocument document;
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // DTDs are skipped and no resolver is set, so reading the file loads no external
                // resources.
                readerSettings.DtdProcessing = DtdProcessing.Ignore;
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(configPath, readerSettings))
                    document = new XPathDocument(reader);
                XPathNavigator navigator = document.CreateNavigator();
                XPathExpression expression = navigator.Compile("/configuration/userSettings/NorvaVia.Properties.Settings/setting[@name='UseSevenZip']/value");
                XPathNodeIterator iterator = navigator.Select(expression);
                while (iterator.MoveNext())
                {
                    // The comparison is exact and case-sensitive, so "true" or any other text
                    // turns archive peeking off. If several nodes match, the last one decides, and
                    // a missing file or node keeps the default of true.
                    useSevenzip = (iterator.Current.Value == "True"); 
                }
            }

            if (useSevenzip)
                SevenZipDirectoryLister.Register();
            else
                ArchiveDirectoryLister.Register();
            // open at startup if something is there
            if (e.Args.Length == 1)
            {
                // Only a single argument is used; if it does not parse to a directory, the as-cast
                // leaves StartupDirectory null.
                StartupDirectory = FileSystemInfoExA.FromStringParse(e.Args[0]) as IDirectoryInfoExA;
            }
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
        }

    }
}
