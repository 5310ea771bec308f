/*
 * Tests TranslationTools by writing temporary XML language files into the Languages folder beside
 * the test binaries. Each file is loaded by its name without .xml, and the results are read
 * through the static Texts fields and TranslateString. Because that state is static, every test
 * reloads defaultLanguage in finally so that later tests see English again. The tests show that
 * each load starts from the English strings, that TranslateString leaves the ref value alone for
 * an ID the file lacks, and that AutoTranslate.exe adds missing IDs while keeping the translated
 * ones.
 */
using System;
using System.Diagnostics;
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
            // A Language root holding String elements, each with an ID naming the Texts field and
            // the Text to put in it.
            File.WriteAllText(file, "<Language><String ID=\"strTestHint\" Text=\"Archive pruefen\" />"
                + "<String ID=\"strBrowseMedia\" Text=\"Medien\" /></Language>");
            try
            {
                TranslationTools.LoadLanguage("xx-TEST");
                Assert.Equal("Archive pruefen", Texts.strTestHint);
                string media = "Browse Media", bugs = "Submit bugs";
                TranslationTools.TranslateString("strBrowseMedia", "Text", ref media);
                // strSubmitBugs is not in the file, so bugs keeps "Submit bugs".
                TranslationTools.TranslateString("strSubmitBugs", "Text", ref bugs);
                Assert.Equal("Medien", media);
                Assert.Equal("Submit bugs", bugs);
            }
            finally
            {
                File.Delete(file);
                TranslationTools.LoadLanguage("defaultLanguage");
            }
            // After defaultLanguage is reloaded, strTestHint is back to its English text.
            Assert.Equal("Test the selected archives", Texts.strTestHint);
        }

        static string languages = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");

        [Fact]
        public void EachLoadStartsFromTheEnglishStrings()
        {
            File.WriteAllText(Path.Combine(languages, "xx-A.xml"), "<Language><String ID=\"strExtract\" Text=\"Extraire\" /></Language>");
            File.WriteAllText(Path.Combine(languages, "xx-B.xml"), "<Language><String ID=\"strTest\" Text=\"Probar\" /></Language>");
            try
            {
                TranslationTools.LoadLanguage("xx-A");
                // Loading xx-B right after xx-A puts strExtract back to "Extract", not A's
                // "Extraire", so nothing carries over from the earlier load.
                TranslationTools.LoadLanguage("xx-B");
                Assert.Equal("Probar", Texts.strTest);
                Assert.Equal("Extract", Texts.strExtract);
            }
            finally
            {
                File.Delete(Path.Combine(languages, "xx-A.xml"));
                File.Delete(Path.Combine(languages, "xx-B.xml"));
                TranslationTools.LoadLanguage("defaultLanguage");
            }
        }

        [Fact]
        public void AutoTranslateAddsTheMissingStringsAndKeepsTheTranslatedOnes()
        {
            string file = Path.Combine(languages, "xx-AUTO.xml");
            File.WriteAllText(file, "<Language><String ID=\"strExtract\" Text=\"Extraire\" /></Language>");
            try
            {
                // As Settings, Translations, Auto translate runs it: beside the program, "<culture> auto", waiting.
                using (Process p = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoTranslate.exe"), "xx-AUTO auto")))
                    p.WaitForExit();
                TranslationTools.LoadLanguage("xx-AUTO");
                // media starts as null, so the assertion below passes only if the tool wrote
                // strBrowseMedia, with its English text, into the file.
                string media = null;
                TranslationTools.TranslateString("strBrowseMedia", "Text", ref media);
                Assert.Equal("Extraire", Texts.strExtract);
                Assert.Equal("Browse Media", media);
            }
            finally
            {
                File.Delete(file);
                TranslationTools.LoadLanguage("defaultLanguage");
            }
        }
    }
}
