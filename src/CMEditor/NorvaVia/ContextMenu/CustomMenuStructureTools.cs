/*
 * Builds, reads, numbers and writes the trees of the archive context menu. Load deserializes the
 * root entries from an XML file, or builds the default extract and archive menus when that file is
 * absent. It then numbers every entry. Save writes roots with the same serializer, so Load reads
 * back what Save wrote. Menu texts pass through GetTranslateString, which returns the English text
 * it is given until a host replaces it, and it must be replaced before the defaults are built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace NorvaVia.ContextMenu
{
    public static class CustomMenuStructureTools
    {
        /// <summary>
        /// Gives the text of a string id (the ids of NorvaVia.Translation.Texts), else the English
        /// text passed.
        /// </summary>
        public static Func<string, string, string> GetTranslateString = (id, value) => value;

        /// <summary>
        /// Built once for the array type and shared by Load and Save, so both read and write the
        /// same XML shape.
        /// </summary>
        private static XmlSerializer serializer = new XmlSerializer(typeof(CustomMenuStructure[]));

        /// <summary>
        /// Starts the Explorer as "NorvaVia.exe commandName"; the selected paths are appended.
        /// </summary>
        private static string command(string commandName)
        {
            // The exe path is quoted so a base directory containing spaces stays one argument,
            // e.g. "\"C:\Program Files\NV\NorvaVia.exe\" Test", and the selected paths follow
            // after the space.
            return "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NorvaVia.exe") + "\" " + commandName;
        }

        public static CustomMenuStructure DefaultUnzipMenu()
        {
            return new CustomMenuStructure(GetTranslateString("strExtract", "Extract"), "",
                new CustomMenuStructure(GetTranslateString("strExtract", "Extract") + "...", command("Decompress")),
                new CustomMenuStructure(GetTranslateString("strExtractTo", "Extract to..."), command("DecompressSpecialDir")),
                new CustomMenuStructure(GetTranslateString("strTest", "Test"), command("Test")),
                new CustomMenuStructure(GetTranslateString("strCheckout", "Checkout"), command("Checkout")));
        }

        public static CustomMenuStructure DefaultZipMenu()
        {
            return new CustomMenuStructure(GetTranslateString("strArchive", "Archive"), "",
                new CustomMenuStructure(GetTranslateString("strAddTo", "Add to..."), command("Compress")));
        }

        /// <summary>
        /// Reads the roots (unzip menu, then zip menu); "" or a missing file gives the defaults.
        /// settings numbers every entry, depth first from 0.
        /// </summary>
        public static CustomMenuStructure[] Load(string fileName, out Dictionary<uint, CustomMenuStructure> settings)
        {
            CustomMenuStructure[] roots;
            // File.Exists gives false for "" or null as well as for a missing file, so all three
            // fall through to the defaults.
            if (File.Exists(fileName))
                using (FileStream stream = File.OpenRead(fileName))
                    roots = (CustomMenuStructure[])serializer.Deserialize(stream);
            else roots = new CustomMenuStructure[] { DefaultUnzipMenu(), DefaultZipMenu() };

            settings = new Dictionary<uint, CustomMenuStructure>();
            number(roots, settings);
            return roots;
        }

        private static void number(IEnumerable<CustomMenuStructure> items, Dictionary<uint, CustomMenuStructure> settings)
        {
            foreach (CustomMenuStructure item in items)
            {
                // The key is the count before the add, so ids run 0, 1, 2… in visit order, and a
                // parent is numbered before its children. With the defaults, the extract root is
                // 0, its four items are 1 to 4, the archive root is 5 and "Add to..." is 6.
                settings.Add((uint)settings.Count, item);
                number(item.Items, settings);
            }
        }

        public static void Save(string fileName, CustomMenuStructure[] roots)
        {
            // The folder is created first so File.Create does not fail on a missing directory;
            // File.Create then replaces any existing file.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            using (FileStream stream = File.Create(fileName))
                serializer.Serialize(stream, roots);
        }
    }
}
