/*
 * Top node of the bookmark tree, labelled "Bookmarks", which can flatten the tree into a lookup of
 * its links. A recursive iterator walks the folders depth-first and builds each link's path from
 * the labels of the folders above it. GetAllBookmarkLinks collects these results into a
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace NorvaVia.IO.COFE {
    /// <summary>
    /// Root of a Bookmark
    /// </summary>
    [Serializable()]
    public class BookmarkRoot : BookmarkFolder {
        /// <summary>
        /// C'tor
        /// </summary>
        public BookmarkRoot(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// C'tor
        /// </summary>
        public BookmarkRoot() : base("Bookmarks") {
        }
        /// <summary>
        /// Lazily yields one BookmarkInfo for each link under the folder and skips items that are
        /// neither folders nor links. For example, a link labelled "Docs" inside folder "Work" gets
        /// a path combining the root directory name, "Work" and "Docs".
        /// </summary>
        private static IEnumerable<BookmarkInfo> getBookmarkLinks(string parentParseName, BookmarkFolder folder)
        {
            foreach (BookmarkBase item in folder.SubItems)
            {
                string parseName = PathEx.Combine(parentParseName, item.Label);
                if (item is BookmarkFolder)
                    foreach (BookmarkInfo result in getBookmarkLinks(parseName, item as BookmarkFolder))
                        yield return result;
                else if (item is BookmarkLink)
                    yield return new BookmarkInfo(parseName, (item as BookmarkLink).ParseName);
            }
        }
        /// <summary>
        /// Get all bookmarks link, result of parse name to bookmark path
        /// </summary>
        /// <returns>parse name to bookmark path</returns>
        public Dictionary<string, string> GetAllBookmarkLinks()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // Starting from the lister's root directory name makes every built path begin with
            // that name.
            foreach (BookmarkInfo info in getBookmarkLinks(BookmarkDirectoryLister.RootDirectoryName, this))
                if (!result.ContainsKey(info.ParseName))
                    result.Add(info.ParseName, info.BookmarkPath);
            return result;
        }
    }
}
