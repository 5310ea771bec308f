// Replacement for System.IO.Tools.IOTools of the shell library DirectoryInfoEx: the members called.
using System.Reflection;
using System.Text.RegularExpressions;

namespace System.IO.Tools
{
    public static class IOTools
    {
        /// <summary>True when the name matches one of the masks ("*.txt;*.doc", ',' or ';' separated, * and ?).</summary>
        public static bool MatchFileMasks(string fileName, string fileMasks)
        {
            foreach (string mask in fileMasks.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string pattern = "^" + Regex.Escape(mask.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$";
                if (Regex.IsMatch(fileName, pattern, RegexOptions.IgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>The entry's path below baseDirectory ("C:\a\b\c.txt" below "C:\a" gives "b\c.txt").</summary>
        public static string GetRelativePath(FileSystemInfoEx entry, DirectoryInfoEx baseDirectory)
        {
            return entry.FullName.Substring(baseDirectory.FullName.TrimEnd('\\', '/').Length).TrimStart('\\', '/');
        }

        /// <summary>The resource embedded in assembly under the name "libraryName.fileName"; null when there is none.</summary>
        public static Stream LoadEmbeddedResource(Assembly assembly, string libraryName, string fileName)
        {
            return assembly.GetManifestResourceStream(libraryName + "." + fileName);
        }
    }
}
