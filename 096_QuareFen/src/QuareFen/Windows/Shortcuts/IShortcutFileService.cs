namespace QuareFen.Windows.Shortcuts;

/// <summary>
/// Purpose: low-level .lnk operations.
/// This component reads, creates, or updates an actual .lnk file.
/// </summary>
public interface IShortcutFileService
{
    /// <summary>
    /// Create and update take the same fields, including the AUMID.
    /// </summary>
    void CreateShortcut(string shortcutFilePath, string targetPath, string iconPath, string description, string aumId);
    void UpdateShortcut(string shortcutFilePath, string targetPath, string iconPath, string description, string aumId);
    /// <summary>
    /// Reads the target path stored in a shortcut.
    /// </summary>
    string GetTargetPath(string shortcutFilePath);
    bool Exists(string shortcutFilePath);
}
