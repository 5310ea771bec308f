// Replaces SevenZipSharp (a public library) with the part the code calls, over the `7z` program:
// this runs the program (Debian's p7zip, /usr/bin/7z).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace SevenZip
{
    internal static class SevenZipProgram
    {
        /// <summary>
        /// Runs `7z args` (each argument quoted) in workingDirectory (null: the current one) with no
        /// input, so a password prompt fails instead of waiting. The standard output is copied to
        /// output when given, else returned in text; errors gets what 7z printed on its error stream
        /// (or, when that is empty, the output). Returns the exit code (0 = no error).
        /// </summary>
        internal static int Run(string workingDirectory, Stream output, out string text, out string errors, params string[] args)
        {
            StringBuilder line = new StringBuilder(), err = new StringBuilder();
            foreach (string arg in args)
                line.Append(Quote(arg)).Append(' ');
            ProcessStartInfo info = new ProcessStartInfo("7z", line.ToString())
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8
            };
            if (workingDirectory != null)
                info.WorkingDirectory = workingDirectory;
            using (Process process = new Process() { StartInfo = info })
            {
                process.ErrorDataReceived += (sender, e) => { if (e.Data != null) lock (err) err.AppendLine(e.Data); };
                process.Start();
                process.StandardInput.Close();
                process.BeginErrorReadLine();
                text = "";
                if (output != null)
                    process.StandardOutput.BaseStream.CopyTo(output);
                else text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                lock (err)
                    errors = string.Join(Environment.NewLine, (err.ToString() + "\n" + (err.Length == 0 ? text : ""))
                        .Split('\n').Select(l => l.Trim()).Where(l => l != "" && l != "Break signaled"));
                if (errors == "")
                    errors = "7z ended with code " + process.ExitCode;
                return process.ExitCode;
            }
        }

        /// <summary>
        /// The exception for a failed read: SevenZipArchiveException when 7z could not open the
        /// file as an archive for another cause than a wrong password, else ExtractionFailedException.
        /// </summary>
        internal static SevenZipException ReadFailure(string errors)
        {
            bool notOpened = errors.Contains("Cannot open") || errors.Contains("Can not open") ||
                errors.Contains("Is not archive") || errors.Contains("errno=");
            if (notOpened && !errors.Contains("Wrong password"))
                return new SevenZipArchiveException(errors);
            return new ExtractionFailedException(errors);
        }

        /// <summary>A name inside the archive as 7z takes it here ('\' becomes the system separator).</summary>
        internal static string EntryName(string fileName)
        {
            return fileName.Replace('\\', Path.DirectorySeparatorChar);
        }

        private static string Quote(string arg)
        {
            // Mono on Unix splits the line as a shell does inside quotes (a backslash escapes);
            // Windows keeps backslashes but one before the closing quote.
            if (Path.DirectorySeparatorChar == '/')
                arg = arg.Replace("\\", "\\\\");
            else if (arg.EndsWith("\\"))
                arg += "\\";
            return "\"" + arg.Replace("\"", "\\\"") + "\"";
        }
    }
}
