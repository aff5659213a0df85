/*
 * Positional record holding an app id and three path strings for a shortcut.
 */
namespace QuareFen.Windows.Appx;

public record RegistryShortcutInfo(
    string AppId,
    string ShortcutPath,
    string AliasPath,
    string ShortcutFilePath);
