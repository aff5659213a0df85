using System.Collections.Generic;
using QuareFen.Windows.Appx;

namespace QuareFen.Windows.Shortcuts;

/// <summary>
/// The purpose of this component is to adapt the data, find the aumids,
/// validate each value and give the repair coordinator one simple result type:
/// WindowsShortcutDefinition.
/// </summary>
public interface IShortcutDefinitionsProvider
{
    /// <summary>
    /// Turns manifest entries into shortcut definitions after validation.
    /// </summary>
    IReadOnlyList<WindowsShortcutDefinition> GetShortcutDefinitions(IEnumerable<AppxApplicationEntry> applicationEntries);
}
