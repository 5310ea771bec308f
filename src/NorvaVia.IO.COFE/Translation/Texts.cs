/*
 * Holds every string the COFE library shows, as public static fields with English defaults.
 * TranslationTools copies these defaults once, then on each load resets every field to its English
 * value and applies the loaded file's Text attribute, so each field name is also the ID of its
 * entry in a language file. A {0} in a value is a format placeholder for the caller to fill.
 */
namespace NorvaVia.Translation
{
    /// <summary>
    /// The strings the COFE library shows, in English; TranslationTools may replace them.
    /// </summary>
    public static class Texts
    {
        public static string strAddTo = "Add to...";
        /// <summary>
        /// The {0} is filled by the caller, so a translation has to keep it.
        /// </summary>
        public static string strAddToHint = "Add the selected items to {0}";
        public static string strArchive = "Archive";
        public static string strBookmarks = "Bookmarks";
        public static string strBookmarksOperations = "Bookmarks";
        public static string strCheckout = "Checkout";
        public static string strCheckoutHint = "Extract to a temporary folder and open it";
        public static string strCreationFailed = "Creation of {0} failed.";
        public static string strEnterFolderName = "Enter folder name";
        public static string strExtract = "Extract";
        public static string strExtractHint = "Extract the selected items to {0}";
        public static string strExtractTo = "Extract to...";
        public static string strItems = "{0} items";
        public static string strNewFolder = "New Folder";
        public static string strNewFolderHint = "Create a new folder";
        public static string strNotFound = "{0} not found.";
        public static string strOpenInExplorer = "Open in Explorer";
        /// <summary>
        /// The ID in a language file must use this exact spelling, because the field name is the
        /// lookup key.
        /// </summary>
        public static string strOpenInExplorerHiint = "Open the folder in Explorer";
        public static string strOperationMask = "{0} Operations";
        public static string strRemove = "Remove";
        public static string strRemoveBookmarkHint = "Remove the bookmark";
        public static string strTest = "Test";
        public static string strTestHint = "Test the selected archives";
        public static string strUnsupportedTypes = "Unsupported types.";
        public static string strViewProgressLog = "View progress log";
    }
}
