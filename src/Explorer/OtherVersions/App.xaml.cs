/*
 * Application entry point and lifetime handling for the explorer window app. Main installs an
 * assembly resolver and lets only the first process start the WPF application; later launches hand
 * their arguments to SignalExternalCommandLineArgs in that first process. OnStartup sets up crash
 * reporting, registers listers and command providers, loads the translation and opens windows,
 * while OnExit saves settings and may clear the cache. Each path into a window goes through
 * NewMainWindow, which shows the desktop for a null directory and can bring forward a window
 * already showing the requested one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.IO;
using Microsoft.Shell;

namespace Explorer
{

    public partial class App : Application, ISingleInstanceApp
    {
        public static System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        public static string AppPath = Process.GetCurrentProcess().MainModule.FileName;
        public static string AppDirectory = System.IO.Path.GetDirectoryName(App.AppPath);
        public static string strVersionOnly = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build, version.MinorRevision);
        public static string strVersionString = "NorvaVia " + strVersionOnly;
        public static string strFullVersion = string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.MinorRevision);
        public static string strShortVersion = string.Format("{0}{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.MinorRevision);
        private const string Unique = "NorvaVia 5.1 Explorer 5.1.0.10"; //Change this ID per version.
        /// <summary>
        /// True on OS major version 6 or later.
        /// </summary>
        public static bool isVistaUp = Environment.OSVersion.Version.Major >= 6;
        public static string CultureCode = System.Globalization.CultureInfo.CurrentCulture.Name;


        [STAThread]
        public static void Main()
        {
            // Assemblies the runtime cannot find are looked up by simple name beside this
            // executable: a request for "Foo, Version=…, Culture=neutral" tries "<exe
            // dir>\Foo.dll". Returning null lets the load fail as usual.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(delegate(object obj, ResolveEventArgs args)
            {
                string[] str = args.Name.Split(',');
                string dllPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + str[0].Trim() + ".dll";
                if (File.Exists(dllPath))
                    return System.Reflection.Assembly.LoadFrom(dllPath);
                else
                    return null;
            });

            // Only the first process with this ID gets true and runs the app; a later one skips
            // the block and exits.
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
        /// Takes the argument list of a later launch and drops its first entry before counting. The
        /// result is always true.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> arguments)
        {
            List<string> strArgList = new List<string>(arguments);
            if (strArgList.Count > 0) strArgList.RemoveAt(0);
            if (strArgList.Count == 0)
            {
                App.NewMainWindow();
            }
            else if (strArgList.Count == 1)
            {
                // If the text does not parse to a directory, the cast gives null, and
                // NewMainWindow then opens the desktop.
                App.NewMainWindow(NorvaVia.IO.COFE.FileSystemInfoExA.FromStringParse(strArgList[0]) as NorvaVia.IO.COFE.IDirectoryInfoExA, true);
            }
            else if (!CommandLineParser.Parse(strArgList.ToArray()))
            { //command line doesn't contain command. Each arg is a path to open.
                // Index 0 was already removed above, so the loop starts at the first real
                // argument, as the single-argument case above opens index 0.
                for (int i = 0; i < strArgList.Count; i++)
                {
                    // Arguments that are not directories are skipped silently.
                    NorvaVia.IO.COFE.IDirectoryInfoExA dir = NorvaVia.IO.COFE.FileSystemInfoExA.FromStringParse(strArgList[i]) as NorvaVia.IO.COFE.IDirectoryInfoExA;
                    if (dir != null) App.NewMainWindow(dir, true);
                }
            }
            
            return true;
        }

        #endregion

        static public void ClearCache()
        {
            // Each subdirectory of the temp root is deleted with all its contents; files lying
            // directly in the root are kept.
            DirectoryInfo cachePath = new DirectoryInfo(NorvaVia.IO.COFE.COFETools.RootTempPath);
            if (cachePath.Exists)
                foreach (DirectoryInfo d in cachePath.GetDirectories())
                {
                    // Failures are ignored, so one locked folder does not stop the rest from being
                    // removed.
                    try
                    {
                        d.Delete(true);
                    }
                    catch { }
                }
        }
        override protected void OnExit(ExitEventArgs e)
        {
            {
                // Settings are saved before the cache is cleared, so a failure while deleting
                // cannot lose them.
                NorvaVia.Properties.Settings.Default.Save();

                if (NorvaVia.Properties.Settings.Default.CacheMode == NorvaVia.Properties.CacheMode.ClearOnExit)
                    ClearCache();
            }
            base.OnExit(e);
        }
        override protected void OnStartup(StartupEventArgs e)
        {
            // The crash reporter is configured first, so failures in the registration steps below
            // are reported too.
            IntelleSoft.BugTrap.ExceptionHandler.AppName = "NorvaVia" + App.strShortVersion;
            IntelleSoft.BugTrap.ExceptionHandler.Flags = IntelleSoft.BugTrap.FlagsType.DetailedMode
                    | IntelleSoft.BugTrap.FlagsType.EditMail
                    | IntelleSoft.BugTrap.FlagsType.AttachReport;
            IntelleSoft.BugTrap.ExceptionHandler.DumpType = IntelleSoft.BugTrap.MinidumpType.FullDump;
            IntelleSoft.BugTrap.ExceptionHandler.SupportEMail = "bug-reports@support-desk.example";
            IntelleSoft.BugTrap.ExceptionHandler.SupportURL = "http://www.support-desk.example";

            // The listers and providers are registered before any window is created, since the
            // first MainWindow is opened further down.
            NorvaVia.IO.COFE.ArchiveDirectoryLister.Register();
            NorvaVia.IO.COFE.BookmarkDirectoryLister.Register();
            NorvaVia.IO.COFE.Dialogs.COFEUCDialogFactory.Register();
            NorvaVia.IO.COFE.COFECustomCommandProvider.Register();
            ExplorerCommandProvider.Register();
            
            // activate the USE_UI_SCALE feature
            UIScaleHelper.HookDialogFactoryLibrary();
            
            UserOpenWithInfoHandler.Load();

            // Null loads the default language. This runs before any window exists, so windows are
            // built with the translated strings.
            loadTranslation(null);

            base.OnStartup(e);

            // if the app happens to be on, perform file in use check before start.
            WorkOverwriteHandler.RegisterEvents();

            // e.Args excludes the executable path. A main window opens only when the parser does
            // not take the arguments as a command.
            if (!CommandLineParser.Parse(e.Args))
                App.NewMainWindow();

            

            if (NorvaVia.Properties.Settings.Default.AutoUpdate)
            {
                // Counts whole days, so 8 days since the last check triggers it but 7 days 23
                // hours does not.
                if (DateTime.Now.Subtract(NorvaVia.Properties.Settings.Default.LastUpdate).Days > 7)
                {
                    // The timestamp is saved before the update starts, so a failed update is not
                    // retried at each launch within the week.
                    NorvaVia.Properties.Settings.Default.LastUpdate = DateTime.Now;
                    NorvaVia.Properties.Settings.Default.Save();
                    // Background priority lets the update start only after startup work already
                    // queued on the dispatcher.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate()
                    {
                        AutoUpdateHelper.BeginAutoUpdate();
                    }));
                }
            }
        }


        ////////////////////////////////////////////////////////////////
        //TRANSLATION HELPER////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////
        internal static void loadTranslation(string languageName)
        {
            // Set even when null, so CultureCode then holds null rather than the culture read at
            // startup.
            CultureCode = languageName;
            if (string.IsNullOrEmpty(languageName))
                NorvaVia.Translation.TranslationTools.LoadLanguage();
            else
                NorvaVia.Translation.TranslationTools.LoadLanguage(languageName);


            //Some transaltion objects outside the XAML code. Replace these manually.
            NorvaVia.Translation.TranslationTools.TranslateString("strBrowseMedia", "Text", ref ExplorerCommandProvider.strBrowseMedia);



            //Some transaltion objects outside the XAML code. Replace these manually.
            NorvaVia.Translation.TranslationTools.TranslateString("strSubmitBugs", "Text", ref ExplorerCommandProvider.strSubmitBugs);
            // TranslateString writes into the static fields by ref, so these strings change only
            // when this method runs.
            NorvaVia.Translation.TranslationTools.TranslateString("strSubmitSuggestions", "Text", ref ExplorerCommandProvider.strSubmitSuggestions);

        }


        public static void NewAboutWindow()
        {
            new AboutWindow().ShowDialog();
        }

        public static void NewMainWindow()
        {
            NewMainWindow(null, false);
        }
        /// <summary>
        /// With a null dir the desktop opens, with no existence check and no window reuse.
        /// </summary>
        public static void NewMainWindow(NorvaVia.IO.COFE.IDirectoryInfoExA dir, bool reuseWindows)
        {
            if (dir != null)
            {
                if (!dir.Exists)
                {
                    // A missing directory shows a message and opens no window.
                    System.Windows.MessageBox.Show(string.Format("{0} does not exists.",
                                                    dir.ParseName));
                    return;
                }
                if (reuseWindows)
                {
                    foreach (Window win in System.Windows.Application.Current.Windows)
                        if (win is MainWindow)
                        {
                            MainWindow main = win as MainWindow;
                            // The first open MainWindow whose current directory equals dir is
                            // activated instead of opening a new one.
                            if (main.CurrentDirectory.Equals(dir))
                            {
                                WindowActivateHelper.ActivateWindow(main);
                                return;
                            }
                        }
                }
                
            }
            else
                dir = NorvaVia.IO.COFE.DirectoryInfoExA.DesktopDirectory;
            new MainWindow() { InitialDirectory = dir }.Show();
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {

            // An ArithmeticException raised from WindowsBase is marked handled and ignored.
            if (e.Exception is ArithmeticException && e.Exception.Source == "WindowsBase")
            {
                e.Handled = true; //hack for dragging split bar divider too fast.
                return;
            }
            // Other exceptions only get a user message for the crash reporter. Handled stays
            // false, so the exception still goes unhandled.
            IntelleSoft.BugTrap.ExceptionHandler.UserMessage = ExceptionHelper.PrintException(e.Exception);
        }
    }
}
