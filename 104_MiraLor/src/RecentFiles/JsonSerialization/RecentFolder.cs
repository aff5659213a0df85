using System;

namespace QuareFen.RecentFiles.JsonSerialization
{
    /// <summary>
    /// One recent folder as the recent folders file stores it: its path and when it was last used.
    /// </summary>
    public class RecentFolder
    {
        public string Path { get; set; }

        public DateTime AccessDateUtc { get; set; }
    }
}
