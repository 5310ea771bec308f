/*
 * Picks the job logger factory from user settings: when logging is off, a null factory; otherwise
 * a file factory in the configured directory. Settings are read only when this is called.
 */
using System;
using System.IO;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.Work;

namespace Explorer.Tools
{
    public static class LoggerHelper
    {
        public static void UpdateLogFactory()
        {
            if (!NorvaVia.Properties.Settings.Default.EnableLogger) WorkSpawnerExA.WorkLoggerFactory = new NullWorkLoggerFactory();
            else
            {
                // Environment variables such as %APPDATA% are expanded, and the folder is created
                // first.
                String logpath = System.Environment.ExpandEnvironmentVariables(NorvaVia.Properties.Settings.Default.LoggerDirectory);
                if (!Directory.Exists(logpath)) Directory.CreateDirectory(logpath);

                WorkSpawnerExA.WorkLoggerFactory = new FileWorkLoggerFactory(logpath, NorvaVia.Properties.Settings.Default.LoggerFileName);
            }
        }
    }
}
