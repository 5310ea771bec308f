using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace NorvaVia.Translation
{
    /// <summary>
    /// Loads a language file, Languages\{name}.xml beside the program, in the form
    /// &lt;Language&gt;&lt;String ID="strExtract" Text="Extract" /&gt;...&lt;/Language&gt;.
    /// Loading also sets the fields of Texts that the file names.
    /// </summary>
    public static class TranslationTools
    {
        private static string languageDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
        private static Dictionary<string, XElement> strings = new Dictionary<string, XElement>();
        // The built-in English strings of Texts, from which each load starts.
        private static Dictionary<FieldInfo, string> english = typeof(Texts).GetFields(BindingFlags.Public | BindingFlags.Static).ToDictionary(f => f, f => (string)f.GetValue(null));

        /// <summary>
        /// Loads the language of the current culture, else defaultLanguage.
        /// </summary>
        public static void LoadLanguage()
        {
            LoadLanguage(CultureInfo.CurrentUICulture.Name);
        }

        /// <summary>
        /// A language without a file loads defaultLanguage instead.
        /// </summary>
        public static void LoadLanguage(string languageName)
        {
            string fileName = Path.Combine(languageDirectory, languageName + ".xml");
            if (!File.Exists(fileName))
                fileName = Path.Combine(languageDirectory, "defaultLanguage.xml");
            strings.Clear();
            if (File.Exists(fileName))
                foreach (XElement element in XDocument.Load(fileName).Root.Elements("String"))
                    strings[(string)element.Attribute("ID")] = element;

            foreach (FieldInfo field in typeof(Texts).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                string value = english[field];
                TranslateString(field.Name, "Text", ref value);
                field.SetValue(null, value);
            }
        }

        /// <summary>
        /// Replaces value with the loaded text of id's attribute prop; leaves it when absent.
        /// </summary>
        public static void TranslateString(string id, string prop, ref string value)
        {
            XElement element;
            if (strings.TryGetValue(id, out element) && element.Attribute(prop) != null)
                value = element.Attribute(prop).Value;
        }

        /// <summary>
        /// The translator handed to CustomMenuStructureTools: the Text of id, else value.
        /// </summary>
        public static string GetTranslateString(string id, string value)
        {
            TranslateString(id, "Text", ref value);
            return value;
        }
    }
}
