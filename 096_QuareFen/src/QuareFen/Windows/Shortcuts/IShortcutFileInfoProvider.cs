using System.Collections.Generic;

namespace QuareFen.Windows.Shortcuts;

/// <summary>
/// The purpose of this component is to answer filesystem discovery questions.
/// This component is only responsible for listing shortcut files.
/// It does not:
/// - decide which shortcut files belong to us
/// - read .lnk contents
/// - delete anything </summary>
public interface IShortcutFileInfoProvider
{
    /// <summary>
    /// Lists shortcut files in a single folder.
    /// </summary>
    IReadOnlyList<ShortcutFileInfo> GetShortcutFiles(string folderPath);
}
