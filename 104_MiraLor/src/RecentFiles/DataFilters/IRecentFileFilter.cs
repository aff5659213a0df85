using System.Collections.Generic;

namespace MiraLor.RecentFiles.DataFilters
{
    /// <summary>
    /// Which recents an application lists: the service's category for its cloud recents and the
    /// file extensions it opens.
    /// </summary>
    public interface IRecentFileFilter
    {
        string Category { get; }

        IEnumerable<string> FileOpenExtensions { get; }
    }
}
