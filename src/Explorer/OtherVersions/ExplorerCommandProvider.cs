/*
 * Supplies a single custom command, "Browse Media", through a shared instance handed to the
 * command library by Register. The command is offered only when exactly one non-null directory
 * without the Filter attribute is selected and MediaPlayer.exe exists in the app directory.
 * Running it starts that player with the entry's quoted parse name. The work-based query always
 * returns an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Tools;
using System.Windows;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Media;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.Bookmark;

namespace Explorer
{
    public class ExplorerCommandProvider : ICustomCommandProviderExA
    {
        private static string mediaPlayerPath = Path.Combine(App.AppDirectory, "MediaPlayer.exe");

        /// <summary>
        /// Uses only the first entry and wraps its path in quotes so a path containing spaces stays
        /// one argument.
        /// </summary>
        private static Action<IFileSystemInfoExA[]> browseMedia = (IFileSystemInfoExA[] entries) =>
        {
            Process.Start(mediaPlayerPath, string.Format("\"{0}\"", entries[0].ParseName));
        };

        public static ExplorerCommandProvider Instance = new ExplorerCommandProvider();
        public static string strBrowseMedia = "Browse Media";
        public static string strSubmitBugs = "Submit bugs";
        string urlSubmitBugs = @"http://spreadsheets.google.com/a/forms.example/viewform?formkey=BUGS_FORM_KEY";
        public static string strSubmitSuggestions = "Submit suggestions";
        string urlSubmitSuggestions = @"http://spreadsheets0.google.com/a/forms.example/viewform?formkey=SUGGESTIONS_FORM_KEY";
        public static void Register()
        {
            CustomCommandProviderLibrary.Register(Instance);
        }
        public CustomCommandExA[] QueryCustomCommand(IFileSystemInfoExA[] items, out bool customMenuOnly, out string[] disabledItems)
        {
            customMenuOnly = false;  disabledItems = new string[] { };
            List<CustomCommandExA> ret = new List<CustomCommandExA>();
            // Stays null, so the command is created without an icon.
            Bitmap thumb = null;
            // Checked on each query, so a player added or removed while the app runs is noticed at
            // the next menu request.
            bool isPlayerPath = System.IO.File.Exists(mediaPlayerPath);
            if (items.Length == 1)
            {
                // A single null item yields an empty menu rather than a null dereference below.
                if (items[0] == null) return new CustomCommandExA[]{};
                if (items[0] is IDirectoryInfoExA)
                {
                        // Entries with the Filter attribute are excluded, so filtered views never
                        // offer media browsing.
                        if (isPlayerPath && (items[0].COFEAttributes & COFEAttributes.Filter)==0)
                            ret.Add(new CustomCommandExA(thumb,
                                strBrowseMedia,
                            "",
                            browseMedia, CustomCommandType.Primary));
                }

            }


            return ret.ToArray();
        }
        public CustomCommandWork[] QueryCustomCommand(IWork work)
        {
            return new CustomCommandWork[] { };
        }
    }
}
