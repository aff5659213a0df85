/*
 * Resolves a KnownFolder value to its path on disk by looking up its GUID and asking the Windows
 * shell for that folder's location, turning any failure into a false result instead of an
 * exception.
 */
using System.Runtime.InteropServices;

namespace MiraLor.Utils;

/// <summary>
/// KnownFolders Management
/// documentation reference: https://learn.microsoft.com/en-us/windows/win32/shell/knownfolderid
/// </summary>
public static class KnownFolders
{
    public static bool TryGetPath(KnownFolder folder, out string folderPath)
    {
        // Set before the call so callers get an empty string whenever false is returned.
        folderPath = string.Empty;

        bool bRet = false;

        try
        {
            // An enum value missing from the table throws KeyNotFoundException, and a failing
            // shell call throws because PreserveSig is false; both end in the catch below.
            folderPath = SHGetKnownFolderPath(KnownFolderGuids[folder], 0);

            bRet = true;
        }
        catch (Exception)
        {
        }

        return bRet;
    }

    [DllImport("shell32",
        CharSet = CharSet.Unicode,
        ExactSpelling = true,
        PreserveSig = false)]
    private static extern string SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)]
                                               Guid rfid,
                                               uint dwFlags,
                                               nint hToken = 0);

    static readonly Dictionary<KnownFolder, Guid> KnownFolderGuids = new()
    {
        {KnownFolder.Downloads,   new Guid("374DE290-123F-4565-9164-39C4925E467B")},
        {KnownFolder.Documents,   new Guid("FDD39AD0-238F-46AF-ADB4-6C85480369C7")},
        {KnownFolder.Desktop,     new Guid("B4BFCC3A-DB2C-424C-B029-7FE99A87C641")},
        {KnownFolder.Pictures,    new Guid("33E28130-4E1E-4676-835A-98395C3BC3BB")},
        {KnownFolder.Screenshots, new Guid("B7BEDE81-DF94-4682-A7D8-57A52620B86F")},
    };
}
