/*
 * Drives the program's parts that load without WPF. It checks the command line starting a test
 * work under a progress dialog, and a toolbar command whose progress reaches the status bar model.
 * It also covers the saved Open With list and the choice of work logger from the settings. The
 * nested Dialogs class is registered as the dialog factory and records what its progress dialog
 * shows. Steps that touch Constants.CofeDir run in a separate AppDomain so they leave other tests'
 * static state alone.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Tools;
using System.Linq;
using System.Threading;
using Explorer;
using Explorer.Tools;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.SevenZip;
using NorvaVia.IO.COFE.UserControls;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using NorvaVia.IO.COFE.Work;
using Xunit;

namespace NorvaVia.Tests.ExplorerApp
{
    /// <summary>The parts of the NorvaVia program that load without WPF.</summary>
    public class ExplorerAppTests : ArchiveTestBase
    {
        /// <summary>The program's dialog factory, whose progress dialog records what it is shown.</summary>
        class Dialogs : ICustomDialogFactory, ICustomProgressDialog
        {
            public string Title { get; set; }
            public string Header { get; set; }
            public string Message { get; set; }
            public string SubMessage { get; set; }
            public string Source { get; set; }
            public string Target { get; set; }
            public int TotalItems { get; set; }
            public int ItemsCompleted { get; set; }
            public bool Shown;
            public void ShowWindow() { Shown = true; }
            /// <summary>
            /// One object serves as both factory and progress dialog, so the test reads Title,
            /// Message and Shown from it. The other dialogs are not used here and return null.
            /// </summary>
            public ICustomProgressDialog NewProgressDialog() { return this; }
            public ICustomFolderBrowserDialog NewFolderBrowserDialog() { return null; }
            public ICustomInputDialog NewInputDialog() { return null; }
        }

        [Fact]
        public void ACommandLineNamingTestRunsTheTestWorkInAProgressDialogAndEndsOnceItFinished()
        {
            SevenZipDirectoryLister.Register();
            COFECustomCommandProvider.Register();
            string archive = make("t.zip");
            var dialog = new Dialogs();
            var ended = new ManualResetEvent(false);
            WorkStatusType statusAtEnd = WorkStatusType.Ready;
            // When the parser reports that its works are done, reads the status of the newest
            // work, the one with the largest id.
            EventHandler end = (o, e) => { statusAtEnd = WorkSpawner.Works[WorkSpawner.Works.Keys.Max()].WorkStatus; ended.Set(); };
            DialogFactoryLibrary.Register(dialog);
            CommandLineParser.WorksFinished += end;
            try
            {
                // Parse returns true for a test command line, and runAndWait hands back the work
                // it started.
                IWork work = runAndWait(() => Assert.True(CommandLineParser.Parse(new[] { "test", archive })));
                Assert.Equal(archive, ((IExAWork)work).Source.Single().ParseName);
                Assert.True(ended.WaitOne(20000));
                Assert.Equal(WorkStatusType.Completed, statusAtEnd);
                Assert.True(dialog.Shown);
                Assert.Equal(work.Title, dialog.Title);
                // The dialog's final message begins with the work's result.
                Assert.StartsWith("Successful", dialog.Message);
            }
            finally { DialogFactoryLibrary.Register(null); CommandLineParser.WorksFinished -= end; }

            // A folder followed by an archive is not a command line that Parse accepts, so it
            // returns false.
            Assert.False(CommandLineParser.Parse(new[] { root, archive }));
        }

        [Fact]
        public void AWorkRunFromTheWindowsToolbarReachesTheStatusbarWithItsResult()
        {
            SevenZipDirectoryLister.Register();
            COFECustomCommandProvider.Register();
            string archive = make("t.zip");
            var reports = new ConcurrentQueue<ProgressRoutedEventArgs>();
            var done = new ManualResetEvent(false);
            // Each progress report is queued, and the handle is set once a Completed report
            // arrives.
            var toolbar = new ToolbarViewModel() { ProgressEventHandler = (o, e) => { reports.Enqueue(e); if (e.WorkStatus == WorkStatusType.Completed) done.Set(); } };
            // Update fills the toolbar items for the archive selection, and the Test item is then
            // run as a click would.
            toolbar.Update(null, parse(archive), true, new CommandItemViewModel[0], null);
            toolbar.Items.Single(i => i.HeaderText.EndsWith("Test")).Command.Execute(null);
            Assert.True(done.WaitOne(20000));

            // The status bar's handler, on the window's thread, adds each report to its progress tree.
            var statusbar = new ProgressTreeViewModel();
            // Replaying the queued reports builds a single progress list for the work, named after
            // the work and holding its result.
            foreach (ProgressRoutedEventArgs report in reports) statusbar.AddProgress(report);
            ProgressListViewModel work = statusbar.ProgressLists.Single();
            Assert.Equal(WorkSpawner.Works[(int)work.ID].Title, work.Text);
            Assert.Equal(WorkResultType.Successful, work.WorkResult);
        }

        [Fact]
        public void OpenWithEntriesAreSavedLoadedAndOfferedForMatchingFiles()
        {
            // In a domain of its own: the list's file lies in Constants.CofeDir, which other tests set.
            AppDomain domain = AppDomain.CreateDomain("openwith", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("root", root);
                domain.DoCallBack(OpenWith.Run);
                Assert.Equal(new[] { "*.txt;*.log", "*.doc" }, (string[])domain.GetData("loaded"));
                Assert.Equal(new[] { "New Item" }, (string[])domain.GetData("offered"));
            }
            finally { AppDomain.Unload(domain); }
        }

        static class OpenWith
        {
            public static void Run()
            {
                string dir = (string)AppDomain.CurrentDomain.GetData("root");
                Constants.CofeDir = dir;
                // Two entries are saved, then the list is replaced with an empty one and loaded
                // back, so the loaded values can only come from the file.
                UserOpenWithInfoHandler.AddNew("*.txt;*.log");
                UserOpenWithInfoHandler.AddNew("*.doc");
                UserOpenWithInfoHandler.Save();
                UserOpenWithInfoHandler.UserOpenWithInfoList = new ObservableCollection<UserOpenWithInfo>();
                UserOpenWithInfoHandler.Load();
                AppDomain.CurrentDomain.SetData("loaded", UserOpenWithInfoHandler.UserOpenWithInfoList.Select(i => i.AppliedExtensions).ToArray());

                // Removing the *.doc entry leaves *.txt;*.log. Only a.LOG is then offered an
                // entry, New Item, so the match ignores case and b.doc gets nothing.
                UserOpenWithInfoHandler.Remove(UserOpenWithInfoHandler.UserOpenWithInfoList[1]);
                File.WriteAllText(Path.Combine(dir, "b.doc"), "");
                File.WriteAllText(Path.Combine(dir, "a.LOG"), "");
                AppDomain.CurrentDomain.SetData("offered", new[] { "b.doc", "a.LOG" }
                    .SelectMany(f => new OpenWithViewModel((IFileInfoExA)FileSystemInfoExA.FromStringParse(Path.Combine(dir, f))).Items)
                    .Select(i => i.Description).ToArray());
            }
        }

        [Fact]
        public void LoggerHelperTakesTheFileLoggerInTheExpandedFolderOrTheNullLogger()
        {
            // Reads the program assembly's Settings.Default by reflection and sets the three
            // logger settings on it.
            var settings = (ApplicationSettingsBase)typeof(LoggerHelper).Assembly.GetType("NorvaVia.Properties.Settings").GetProperty("Default").GetValue(null);
            Environment.SetEnvironmentVariable("NORVAVIA_TEST_LOGS", root);
            settings["EnableLogger"] = true;
            // The folder holds an environment variable that is expanded, and the file name is a
            // format string filled with the current date, so job{0:yyyy} gives job plus the year.
            settings["LoggerDirectory"] = Path.Combine("%NORVAVIA_TEST_LOGS%", "Log");
            settings["LoggerFileName"] = "job{0:yyyy}.txt";
            LoggerHelper.UpdateLogFactory();
            var logger = (FileWorkLogger)WorkSpawnerExA.WorkLoggerFactory.CreateWorkLogger(null);
            Assert.Equal(Path.Combine(root, "Log", "job" + DateTime.Now.Year + ".txt"), logger.LogFileName);
            // The Log folder exists once the factory has been updated and a logger made.
            Assert.True(Directory.Exists(Path.Combine(root, "Log")));

            // With logging turned off, the factory goes back to the null one.
            settings["EnableLogger"] = false;
            LoggerHelper.UpdateLogFactory();
            Assert.IsType<NullWorkLoggerFactory>(WorkSpawnerExA.WorkLoggerFactory);
        }
    }
}
