using System;
using System.Collections.Generic;

namespace MiraLor.RecentFiles.DataFilters
{
    /// <summary>
    /// A recents filter for one category; the application adds the extensions it opens, for
    /// example ".pdf". Extensions are compared without regard to case.
    /// </summary>
    public class RecentFileFilter : IRecentFileFilter
    {
        private readonly HashSet<string> extensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public RecentFileFilter(string category)
        {
            Category = category;
        }

        public string Category { get; }

        public IEnumerable<string> FileOpenExtensions => extensions;

        public void AddSupportedExtensions(IEnumerable<string> supportedExtensions)
        {
            extensions.UnionWith(supportedExtensions);
        }
    }
}
