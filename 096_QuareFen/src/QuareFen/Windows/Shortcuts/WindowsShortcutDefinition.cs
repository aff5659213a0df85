/*
 * Immutable set of per-application settings used to build and locate shortcuts.
 */
namespace QuareFen.Windows.Shortcuts;
public record WindowsShortcutDefinition(
    string ApplicationId,
    string AppExecutableRelativePath,
    string FileName,
    string Description,
    string Alias,
    string IconRelativePathWindows10);
