/*
 * Builds work captions from a format mask and the items a work acts on.
 */
namespace NorvaVia.IO.COFE.Work {
    public static class COFEWorkTools {

        /// <summary>
        /// {0} in the mask gets empty text for no items, the item itself for one item, and text
        /// such as "3 items" for three.
        /// </summary>
        public static string FormatCaption(string mask, IFileSystemInfoExA[] items) {
            switch (items.Length) {
                case 0: return string.Format(mask, "");
                case 1: return string.Format(mask, items[0]);
                default: return string.Format(mask, items.Length+" items");
            }
        }

    }

}
