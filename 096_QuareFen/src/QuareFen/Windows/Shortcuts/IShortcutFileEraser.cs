using System.Collections.Generic;

namespace QuareFen.Windows.Shortcuts;

/// <summary>
/// Intended for repairing corrupt shortcut files.
/// The purpose of this component is to own the final deletion boundary:
/// only exact shortcut paths, only .lnk files, and only inside known
/// Windows shortcut folders.
/// </summary>
public interface IShortcutFileEraser
{
    /// <summary>
    /// Deletes the listed files, then tells the shell the shortcuts changed.
    /// </summary>
    void EraseAllAndNotifyShell(IReadOnlyList<string> shortcutFilePaths);
}
