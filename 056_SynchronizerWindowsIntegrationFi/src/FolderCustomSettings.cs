/*
 * Sets a folder's Explorer icon through the Shell32 folder-settings call, pointing it at an icon
 * stored in the running program's own file. SetRootFolderIcon supplies that path and a fixed
 * index.
 */
using System.Reflection;
using NativeWrappers;
using NativeWrappers.Shell.Structs;

namespace Synchronizer.WindowsIntegration.FileExplorer;

public class FolderCustomSettings : IFolderCustomSettings
{
    private const uint FolderSettingsMask = 0x00000010;
    /// <summary>
    /// Index of the icon within the program file's resources, read by the shell together with
    /// pszIconFile.
    /// </summary>
    private const int DriveFolderIconIndex = 1;

    public void SetRootFolderIcon(string folderPath)
    {
        string assemblyPath = GetIconsAssemblyPath();
        SetFolderIcon(folderPath, assemblyPath, DriveFolderIconIndex);
    }

    private void SetFolderIcon(string folderPath, string assemblyPath, int iconIndex)
    {
        var settings = new LPSHFOLDERCUSTOMSETTINGS();
        settings.dwMask = FolderSettingsMask;
        settings.pszIconFile = assemblyPath;
        settings.iIconIndex = iconIndex;

        // The shell uses only the fields that dwMask selects, here the icon file and index.
        Shell32.SHGetSetFolderCustomSettings(ref settings, folderPath, 3u);
    }

    private string GetIconsAssemblyPath()
    {
        // The icon is read from the program's own file on disk (the synchroniser's TelreZo.exe).
        return Assembly.GetEntryAssembly().Location;
    }
}
