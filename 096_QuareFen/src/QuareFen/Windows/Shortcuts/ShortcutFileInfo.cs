namespace QuareFen.Windows.Shortcuts;

/// <summary>
/// A shortcut file and the path that it points at.
/// </summary>
public record ShortcutFileInfo(string FilePath, string TargetPath);
