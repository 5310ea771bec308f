using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace RunAsAdmin
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
                return;

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = args[0];

            // Each argument is quoted, backslashes before a quote or the closing quote doubled and
            // a quote escaped, so an argument containing spaces stays one argument.
            for (int n=1; n<args.Length; n++)
                startInfo.Arguments += "\"" + Regex.Replace(Regex.Replace(args[n], @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + "\" ";
        
            // Verb "runas" only takes effect through the shell, so UseShellExecute must stay true
            // for the elevation prompt.
            startInfo.UseShellExecute = true;
            startInfo.Verb = "runas";

            // A declined elevation prompt (ERROR_CANCELLED) starts nothing.
            try { System.Diagnostics.Process.Start(startInfo); }
            catch (Win32Exception e) when (e.NativeErrorCode == 1223) { }
        }
    }
}
