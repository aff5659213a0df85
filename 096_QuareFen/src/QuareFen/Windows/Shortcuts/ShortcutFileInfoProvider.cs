using System.IO;
namespace QuareFen.Windows.Shortcuts;

/// <summary>
/// Pairs each top-level .lnk in a folder with its resolved target. Links with no resolvable target
/// are left out.
/// </summary>
public class ShortcutFileInfoProvider(IShortcutFileService shortcutFileService) : IShortcutFileInfoProvider
{
    public IReadOnlyList<ShortcutFileInfo> GetShortcutFiles(string folderPath)
    {
        return GetAllLnkFiles(folderPath)
            .Select(sfp => new ShortcutFileInfo(sfp, shortcutFileService.GetTargetPath(sfp)))
            .Where(sfp => !string.IsNullOrEmpty(sfp.TargetPath))
            .ToList();
    }

    /// <summary>
    /// Returns *.lnk files of the given folder. 
    /// 
    /// <remarks>
    /// Throws if the given folderPath is invalid and returns and empty array if the folderPath does not exist.
    /// </remarks>
    /// </summary>
    private string[] GetAllLnkFiles(string folderPath)
    {
        string[] result = [];
        try
        {
            result = Directory.GetFiles(folderPath, "*.lnk", SearchOption.TopDirectoryOnly);
        }
        catch (DirectoryNotFoundException) { /* result is empty. Ignore as this error is mostly because the folder is missing */ }

        return result;
    }
}
