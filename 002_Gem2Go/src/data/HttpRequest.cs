namespace gem2go.data
{
    /// <summary>Switches for Gem2GoHttpConnection: keep list answers in the file cache, or read only from it (offline).</summary>
    public static class HttpRequest
    {
        public static bool EnableCaching { get; set; } = true;
        public static bool EnableOfflineMode { get; set; }
    }
}
