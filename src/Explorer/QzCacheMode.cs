namespace Explorer
{
    /// <summary>
    /// Values of the CacheMode setting (stored as an int, 0 by default).
    /// </summary>
    public enum QzCacheMode
    {
        KeepCache = 0,
        /// <summary>App.OnExit clears the temp cache.</summary>
        ClearCacheOnExit = 1,
    }
}
