using System.Collections.Generic;
using System.Linq;
using System;

namespace NorvaVia.IO.COFE.SevenZip
{
    static class c3FakeDirListHelper
    {
        /// <summary>
        /// Rewrites a path and every entry under it to the new prefix, e.g. "a\b\c"
        /// renamed from "a\b" to "x" becomes "x\c".
        /// </summary>
        public static void Rename(this List<string> c3FakeDirList, string fromPath, string toPath)
        {
            // Iterates backwards so RemoveAt does not shift unvisited entries; appended entries
            // lie past i and are not revisited.
            for (int i = c3FakeDirList.Count - 1; i >= 0; i--)
            {
                string itemPath = c3FakeDirList[i];
                // fromPath itself and the entries under it; a sibling "ab" is no entry of "a".
                if (itemPath == fromPath || itemPath.IndexOf(fromPath + "\\") == 0)
                {
                    string newPath = itemPath.Equals(fromPath, StringComparison.InvariantCultureIgnoreCase) ? toPath : toPath + itemPath.Substring(fromPath.Length);
                    c3FakeDirList.RemoveAt(i);                
                    c3FakeDirList.AddPath(newPath);
                }
            }
        }
        /// <summary>
        /// Removes deletePath and every entry under it; sibling names sharing the prefix stay.
        /// </summary>
        public static void Delete(this List<string> c3FakeDirList, string deletePath)
        {
            for (int i = c3FakeDirList.Count - 1; i >= 0; i--)
            {
                string itemPath = c3FakeDirList[i];                
                if (itemPath == deletePath || itemPath.IndexOf(deletePath + "\\") == 0)
                {                                        
                    c3FakeDirList.RemoveAt(i);      
                }
            }
        }

        /// <summary>
        /// Skips duplicates using exact, case-sensitive comparison.
        /// </summary>
        public static void AddPath(this List<string> c3FakeDirList, string addPath)
        {
            if (!c3FakeDirList.Contains(addPath))
                c3FakeDirList.Add(addPath);
        }
    }
}
