// Stand-in for AutoTranslate.exe and Translator.exe, the translation helpers that the NorvaVia program
// starts from beside itself (not in this repository; no translation service can be had). Both write
// Languages\<culture>.xml with every string of Languages\defaultLanguage.xml that the file lacks, keeping
// those it has, so the added strings stay English. "AutoTranslate <culture> auto" (Settings, Translations)
// does it for that culture; Translator, started with no argument (About, Translations), does it for the
// current UI culture and opens the file with the system's handler.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NorvaVia.Translation
{
    static class AutoTranslate
    {
        static void Main(string[] args)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
            string file = Path.Combine(dir, (args.Length > 0 ? args[0] : CultureInfo.CurrentUICulture.Name) + ".xml");
            XDocument doc = File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("Language"));
            string[] ids = doc.Root.Elements("String").Select(e => (string)e.Attribute("ID")).ToArray();
            doc.Root.Add(XDocument.Load(Path.Combine(dir, "defaultLanguage.xml")).Root.Elements("String")
                .Where(e => !ids.Contains((string)e.Attribute("ID"))));
            doc.Save(file);
            if (args.Length == 0) Process.Start(file);
        }
    }
}
