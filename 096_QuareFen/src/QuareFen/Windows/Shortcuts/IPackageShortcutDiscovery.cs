/*
 * Returns the shortcut file paths that belong to the current package.
 */
using System.Collections.Generic;

namespace QuareFen.Windows.Shortcuts;

public interface IPackageShortcutDiscovery
{
    IReadOnlyList<string> GetShortcutFilePathsForCurrentPackage();
}
