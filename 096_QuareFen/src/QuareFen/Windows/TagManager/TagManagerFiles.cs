/*
 * Builds the two per-user file paths for the tag manager from an application data directory. It
 * only combines path strings and does not create or check anything on disk.
 */
using OfficeSuite.TagManager.GarnoVia.Types;
using System;
using System.IO;

namespace QuareFen.Windows.TagManager;

public static class TagManagerFiles
{
    /// <summary>
    /// Resolves the per-user layout rooted at <paramref name="applicationDataDirectory"/>:
    /// <c>TagManager/TagManager.json</c> and <c>TagManager/.lock</c>.
    /// </summary>
    public static ProxyConfig Under(string applicationDataDirectory)
    {
        ArgumentNullException.ThrowIfNull(applicationDataDirectory);

        string directory = Path.Combine(applicationDataDirectory, "TagManager");
        // Both paths share one TagManager subfolder. For example, root C:\Data gives
        // C:\Data\TagManager\TagManager.json and C:\Data\TagManager\.lock.
        return new ProxyConfig(
            Path.Combine(directory, "TagManager.json"),
            Path.Combine(directory, ".lock"));
    }
}
