using System;
using System.IO;
using NorvaVia.Translation;
using Xunit;

namespace NorvaVia.Tests
{
    public class TranslationToolsTests
    {
        [Fact]
        public void LoadedLanguageTranslatesStringsAndTexts()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages", "xx-TEST.xml");
            File.WriteAllText(file, "<Language><String ID=\"strTestHint\" Text=\"Archive pruefen\" />"
                + "<String ID=\"strBrowseMedia\" Text=\"Medien\" /></Language>");
            try
            {
                TranslationTools.LoadLanguage("xx-TEST");
                Assert.Equal("Archive pruefen", Texts.strTestHint);
                string media = "Browse Media", bugs = "Submit bugs";
                TranslationTools.TranslateString("strBrowseMedia", "Text", ref media);
                TranslationTools.TranslateString("strSubmitBugs", "Text", ref bugs);
                Assert.Equal("Medien", media);
                Assert.Equal("Submit bugs", bugs);
            }
            finally
            {
                File.Delete(file);
                TranslationTools.LoadLanguage("defaultLanguage");
            }
            Assert.Equal("Test the selected archives", Texts.strTestHint);
        }
    }
}
