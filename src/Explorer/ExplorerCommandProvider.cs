/*
 * Supplies the explorer's extra commands to the command framework. Register hands the single
 * shared Instance to CustomCommandProviderLibrary, which can then query it for a file selection or
 * for a job. For exactly one qualifying directory it offers Browse Media, which launches
 * MediaPlayer.exe from the application directory. For a failed or completed job with a
 * FileWorkLogger it offers a command that opens the log. Every other case gets an empty command
 * array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Tools;
using System.Windows;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.Command;
using NorvaVia.Translation;
using System.Diagnostics;
using System.Drawing;
using CustomCommandWork = NorvaVia.IO.COFE.Command.CustomCommandWork;


namespace Explorer
{
    public class ExplorerCommandProvider : ICustomCommandProviderExA
    {
        public static ExplorerCommandProvider Instance = new ExplorerCommandProvider();

        public static string
            strBrowseMedia = "Browse Media",
            strSubmitBugs = "Submit bugs",
            strSubmitSuggestions = "Submit suggestions"
            ;

        #region registration
        /// <summary>
        /// Resolved once, at type initialization; the availability check and the launch both use
        /// this path.
        /// </summary>
        static String mediaPlayerPath = Path.Combine(App.AppDirectory, "MediaPlayer.exe");

        public static void Register()
        {
            CustomCommandProviderLibrary.Register(Instance);
        }

        static Action<IFileSystemInfoExA[]> browseMedia = (entries) =>
        {
            // The path is wrapped in double quotes so a path with spaces reaches the player as one
            // argument; only the first entry is used.
            Process.Start(mediaPlayerPath, String.Format("\"{0}\"",entries[0].ParseName));
        };
        #endregion
        
        #region Command Provider


        private string urlSubmitBugs = "http://spreadsheets.google.com/a/sample-org.example/viewform?formkey=FORM_KEY_PLACEHOLDER";
        private string urlSubmitSuggestions = "http://spreadsheets0.google.com/a/sample-org.example/viewform?formkey=FORM_KEY_PLACEHOLDER";


        /// <summary>
        /// With zero items, several items or one null item the result is empty; customMenuOnly
        /// stays false and no items are disabled.
        /// </summary>
        public CustomCommandExA[] QueryCustomCommand(IFileSystemInfoExA[] items,
            out bool customMenuOnly, out string[] disabledItems)
        {
            customMenuOnly = false;
            disabledItems = new string[] { };

            List<CustomCommandExA> commands = new List<CustomCommandExA>();

            System.Drawing.Bitmap icon = null;

            // Checked on every query, so adding or removing the player changes the offer without a
            // restart.
            bool _mediaExists = File.Exists(mediaPlayerPath);

            if (items.Length == 1)
            {
                if (items[0] == null) return new CustomCommandExA[0];
                // Only directories that are not archives (IFileBasedFS) qualify, and only while the
                // player exists.
                if (items[0] is IDirectoryInfoExA && _mediaExists && !(items[0] is IFileBasedFS))
                {
                    commands.Add(new
                        CustomCommandExA(icon, strBrowseMedia, "", browseMedia, CustomCommandType.ctToolbar | CustomCommandType.ctContextMenu)
                        );
                }

            }
            return commands.ToArray();
        }

        /// <summary>
        /// Any status other than Failed or Completed, or any logger that is not a FileWorkLogger,
        /// yields an empty array.
        /// </summary>
        public CustomCommandWork[] QueryCustomCommand(IWork work)
        {

            switch (work.WorkStatus)
            {
                case WorkStatusType.Failed:
                case WorkStatusType.Completed:
                    {
                        if (work.Logger is FileWorkLogger)
                        {
                            return new CustomCommandWork[]{ new CustomCommandWork(
                                    new CommandInfo(Texts.strViewProgressLog),
                                    (wk) =>
                                    {
                                        if (work.Logger is FileWorkLogger)
                                        {
                                            String file = (work.Logger as FileWorkLogger).LogFileName;
                                            // Process.Start on a file path opens it with the
                                            // application the shell associates with its type; a
                                            // log that has been deleted gets an error box instead.
                                            if (File.Exists(file))
                                                Process.Start(file);
                                            else
                                                MessageBox.Show("Error : Logfile not found.");
                                        }
                                    })
                            };
                        }
                        break;
                    }
            }
            return new CustomCommandWork[0] { };
        }
        #endregion

    }
}
