/*
 * Runs the RunAsAdmin program under mono as a separate process and checks its exit code and what
 * it starts. Run joins the arguments into one command line, so a caller quotes an argument that
 * holds spaces itself. The first test has the program start a shell script that writes each
 * argument it gets on its own line. It then polls for that file, because the exit code can come
 * back before the started script has written anything.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace NorvaVia.Tests
{
    public class RunAsAdminTests
    {
        static string Exe
        {
            // From a base directory such as tests/NorvaVia.Tests/bin/Debug, the four steps up
            // reach the folder that holds src.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "src", "RunAsAdmin", "bin", "Debug", "RunAsAdmin.exe"); }
        }

        static int Run(params string[] args)
        {
            // Only the program path is quoted here; each argument goes through as written, so
            // "\"two words\"" arrives as one argument.
            var info = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args)) { UseShellExecute = false };
            using (var p = Process.Start(info)) { p.WaitForExit(); return p.ExitCode; }
        }

        [Fact]
        public void StartsTheProgramWithTheOtherArguments()
        {
            string dir = Path.Combine(Path.GetTempPath(), "runasadmin" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string script = Path.Combine(dir, "record.sh"), output = Path.Combine(dir, "args.txt");
            File.WriteAllText(script, "#!/bin/sh\nprintf '%s\\n' \"$@\" > " + output + "\n");
            Process.Start("chmod", "+x " + script).WaitForExit();

            Assert.Equal(0, Run(script, "one", "\"two words\""));
            // Polls for up to 100 × 100 ms, which is 10 s; the extra 200 ms gives printf time to
            // finish after the redirect has created the file.
            for (int i = 0; i < 100 && !File.Exists(output); i++) Thread.Sleep(100);
            Thread.Sleep(200);
            Assert.Equal(new[] { "one", "two words" }, File.ReadAllLines(output));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void WithNoArgumentItStartsNothing()
        {
            Assert.Equal(0, Run());
        }
    }
}
