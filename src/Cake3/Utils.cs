namespace Cake3
{
    public static class Utils
    {
        /// <summary>The part after the last '\' or '/' ("C:\a\b.zip" gives "b.zip").</summary>
        public static string ExtractFileName(string path)
        {
            return path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
        }

        /// <summary>The path without its trailing '\' or '/'.</summary>
        public static string RemoveSlash(string path)
        {
            return path.EndsWith("\\") || path.EndsWith("/") ? path.Substring(0, path.Length - 1) : path;
        }
    }
}
