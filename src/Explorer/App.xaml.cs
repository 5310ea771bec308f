/*
 * Startup for the explorer application. Main installs an assembly-resolve hook that looks for DLLs
 * beside the executable, then runs the WPF application only in the first process that claims the
 * Unique key. Later launches pass their arguments to SignalExternalCommandLineArgs in the running
 * instance, which opens or reuses MainWindow instances through NewMainWindow. OnStartup registers
 * listers, dialog factories and command providers and loads the translation. It then either hands
 * the arguments to CommandLineParser or opens one browsing window, and sets the shutdown mode to
 * match. OnExit saves settings and can clear the temp cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.IO;
using NorvaVia.Properties;
using NorvaVia.Translation;
using Explorer.Tools;
using Microsoft.Shell;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.Dialogs;
using NorvaVia.IO.COFE.UserControls;
using NorvaVia.IO.COFE.SevenZip;

namespace Explorer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        public static System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        public static string AppPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
        public static string AppDirectory = Path.GetDirectoryName(AppPath);
        public static string strVersionOnly = String.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
        public static string strVersionString = "NorvaVia " + strVersionOnly;
        public static string strFullVersion = String.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.MinorRevision);
        public static string strShortVersion = String.Format("{0}{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.MinorRevision);
        /// <summary>
        /// Major version 6 or higher is treated as Vista or later; MainWindow reads this before
        /// enabling the glass effect.
        /// </summary>
        public static bool isVistaUp = Environment.OSVersion.Version.Major >= 6;
        public static string CultureCode = System.Globalization.CultureInfo.CurrentCulture.Name;

        [STAThread]
        public static void Main()
        {

            // The hook must be added before any code that needs a dependency runs, because it is
            // only consulted when normal probing fails.
            AppDomain.CurrentDomain.AssemblyResolve += (obj, args) =>
                {
                    string[] assmArgs = args.Name.Split(',');
                    string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + assmArgs[0].Trim() + ".dll";

                    if (File.Exists(path))
                        return System.Reflection.Assembly.LoadFrom(path);
                    return null;
                }; 
            
            // In the SingleInstance pattern, only the first process holding this key builds and
            // runs the App; a later process forwards its arguments and exits.
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
           {
               var application = new App();
               application.InitializeComponent();
               application.Run();

               // Allow single instance code to perform cleanup operations
               SingleInstance<App>.Cleanup();
           }
        }

        #region ISingleInstanceApp Members

        /// <summary>
        /// Every process has to use the same key, or a second launch would not find the running
        /// instance.
        /// </summary>
        private const string Unique = "NorvaVia 5.1 Explorer 5.1.0.10";
        public bool SignalExternalCommandLineArgs(IList<string> arguments)
        {
            List<string> safeArgs = new List<string>(arguments);
            // The first argument is the application path, so only the remaining ones count.
            if (safeArgs.Count > 0) safeArgs.RemoveAt(0); // Removes Application name

            // With no arguments, a desktop window opens. A single argument that is not a directory
            // casts to null, which also opens the desktop.
            if (safeArgs.Count == 0)
                NewMainWindow();
            else if (safeArgs.Count == 1)
                NewMainWindow(FileSystemInfoExA.FromStringParse(safeArgs[0]) as IDirectoryInfoExA, true);
            else if (!CommandLineParser.Parse(safeArgs.ToArray()))
            {
                // This runs only when two or more arguments are not a parser command. Each
                // argument that is a directory opens or reuses a window, and the others are
                // skipped.
                for (int i = 0; i < safeArgs.Count; i++)
                {
                    IDirectoryInfoExA fs = FileSystemInfoExA.FromStringParse(safeArgs[i]) as IDirectoryInfoExA;
                    if (fs != null) NewMainWindow(fs, true);
                }                
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Deletes every subdirectory of the temp root recursively, leaving files that sit directly
        /// in the root. A directory that fails to delete is skipped, so the rest are still tried.
        /// </summary>
        public static void ClearCache()
        {
            DirectoryInfo tempPath = new DirectoryInfo(COFETools.RootTempPath);
            if (tempPath.Exists)
                foreach (DirectoryInfo dir in tempPath.GetDirectories())
                {
                    try
                    {
                        dir.Delete(true);
                    }
                    catch
                    {
                    }
                }
        }
            
        protected override void OnExit(ExitEventArgs e)
        {
            NorvaVia.Properties.Settings.Default.Save();
            // Settings are saved first, so the cache mode comes from the final settings.
            if (NorvaVia.Properties.Settings.Default.CacheMode == (int)QzCacheMode.ClearCacheOnExit) ClearCache();
            base.OnExit(e);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            //Register Special Directory Listers            
            if (NorvaVia.Properties.Settings.Default.UseSevenZip)
                SevenZipDirectoryLister.Register();
            else
                ArchiveDirectoryLister.Register();            
            // These registrations run before base.OnStartup and before any window exists, so the
            // first window already sees the listers and command providers.
            BookmarkDirectoryLister.Register();
            COFEUCDialogFactory.Register();
            COFECustomCommandProvider.Register();
            ExplorerCommandProvider.Register();
            UIScaleHelper.HookDialogFactoryLibrary();
            UserOpenWithInfoHandler.Load();

            Explorer.Tools.LoggerHelper.UpdateLogFactory();

            //Initialize Language
            App.loadTranslation(null);


            base.OnStartup(e);

            //Registered work dialog handlers
            WorkOverwriteHandler.RegisterEvents();

            //Initialize command line parser: a command line's run ends once its works have finished, not when
            //one of its dialogs closes; then at once, or, while progress dialogs show results, with the last
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // The handler is queued onto the dispatcher because it reads Windows and calls
            // Shutdown. With no windows left the app exits now; otherwise it exits when the last
            // window closes.
            CommandLineParser.WorksFinished += (o, a) => Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Windows.Count == 0) Shutdown();
                else ShutdownMode = ShutdownMode.OnLastWindowClose;
            }));
            // Parse returns false when the arguments are not a command. Browsing then opens one
            // window with the single argument as a directory, or the desktop. No windows exist
            // yet, so there is nothing to reuse.
            if (!CommandLineParser.Parse(e.Args))
            {
                ShutdownMode = ShutdownMode.OnLastWindowClose;
                App.NewMainWindow(e.Args.Length == 1 ? FileSystemInfoExA.FromStringParse(e.Args[0]) as IDirectoryInfoExA : null, false);
            }
        }
        #region Static Methods

        internal static void loadTranslation(string languageName)
        {
            // A null or empty name loads the default language and leaves CultureCode as it is.
            if (String.IsNullOrEmpty(languageName))
                TranslationTools.LoadLanguage();
            else
            {
                TranslationTools.LoadLanguage(languageName);
                App.CultureCode = languageName;
            }
            // These three strings are overwritten in place through ref, so callers read the text
            // in the current language.
            TranslationTools.TranslateString("strBrowseMedia", "Text", ref ExplorerCommandProvider.strBrowseMedia);
            TranslationTools.TranslateString("strSubmitBugs", "Text", ref ExplorerCommandProvider.strSubmitBugs);
            TranslationTools.TranslateString("strSubmitSuggestions", "Text", ref ExplorerCommandProvider.strSubmitSuggestions);
        }
    
        public static void NewAboutWindow()
        {
            new AboutWindow().ShowDialog();
        }

        public static void NewMainWindow()
        {
            NewMainWindow(null,false);
        }

        /// <summary>
        /// A missing directory shows a message and opens nothing. When reuseWindows is set, the
        /// first MainWindow whose CurrentDirectory equals dir is activated instead of opening
        /// another. A null dir opens the desktop.
        /// </summary>
        public static void NewMainWindow(IDirectoryInfoExA dir, bool reuseWindows)
        {         
            if (dir != null)
            {
                if (!dir.Exists)
                {
                    MessageBox.Show(String.Format("{0} does not exists.", dir.ParseName), "Not exists.");
                    return;
                }
                if (reuseWindows)
                    foreach (Window wnd in App.Current.Windows)
                        if (wnd is Explorer.MainWindow)
                        {
                            Explorer.MainWindow MainWindow = wnd as Explorer.MainWindow;
                            if (MainWindow.CurrentDirectory.Equals(dir))
                            {
                                WindowActivateHelper.ActivateWindow(MainWindow);
                                return;
                            }
                        }
            }
            else
                dir = DirectoryInfoExA.DesktopDirectory;
            new Explorer.MainWindow() { InitialDirectory = dir }.Show();
        }
        #endregion
        //Catch a WindowsBase down-scaling error at UIScalerHelper (is this a WPF bug?)
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Only ArithmeticException from WindowsBase is marked handled; any other exception
            // stays unhandled.
            if (e.Exception is System.ArithmeticException && e.Exception.Source == "WindowsBase")
            {
                e.Handled = true;
            }
        }
    }
}
