using System;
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
using NorvaVia.IO.COFE.UserControls.ViewModel;
using NorvaVia.IO.COFE.Work;
using Xunit;

namespace NorvaVia.Tests.ExplorerApp
{
    /// <summary>The parts of the NorvaVia program that load without WPF.</summary>
    public class ExplorerAppTests : ArchiveTestBase
    {
        [Fact]
        public void ACommandLineNamingTestRunsTheTestWorkOnTheArchive()
        {
            SevenZipDirectoryLister.Register();
            COFECustomCommandProvider.Register();
            string archive = make("t.zip");
            IWork work = runAndWait(() => Assert.True(CommandLineParser.Parse(new[] { "test", archive })));
            Assert.Equal(archive, ((IExAWork)work).Source.Single().ParseName);
            Assert.Equal(WorkResultType.Successful, work.WorkResult);

            Assert.False(CommandLineParser.Parse(new[] { root, archive }));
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
                UserOpenWithInfoHandler.AddNew("*.txt;*.log");
                UserOpenWithInfoHandler.AddNew("*.doc");
                UserOpenWithInfoHandler.Save();
                UserOpenWithInfoHandler.UserOpenWithInfoList = new ObservableCollection<UserOpenWithInfo>();
                UserOpenWithInfoHandler.Load();
                AppDomain.CurrentDomain.SetData("loaded", UserOpenWithInfoHandler.UserOpenWithInfoList.Select(i => i.AppliedExtensions).ToArray());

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
            var settings = (ApplicationSettingsBase)typeof(LoggerHelper).Assembly.GetType("NorvaVia.Properties.Settings").GetProperty("Default").GetValue(null);
            Environment.SetEnvironmentVariable("NORVAVIA_TEST_LOGS", root);
            settings["EnableLogger"] = true;
            settings["LoggerDirectory"] = Path.Combine("%NORVAVIA_TEST_LOGS%", "Log");
            settings["LoggerFileName"] = "job{0:yyyy}.txt";
            LoggerHelper.UpdateLogFactory();
            var logger = (FileWorkLogger)WorkSpawnerExA.WorkLoggerFactory.CreateWorkLogger(null);
            Assert.Equal(Path.Combine(root, "Log", "job" + DateTime.Now.Year + ".txt"), logger.LogFileName);
            Assert.True(Directory.Exists(Path.Combine(root, "Log")));

            settings["EnableLogger"] = false;
            LoggerHelper.UpdateLogFactory();
            Assert.IsType<NullWorkLoggerFactory>(WorkSpawnerExA.WorkLoggerFactory);
        }
    }
}
