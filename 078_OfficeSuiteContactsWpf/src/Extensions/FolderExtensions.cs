/*
 * Reports whether a folder name is exactly "Favorite Recipients", compared case-sensitively.
 */
namespace OfficeSuite.Contacts.Wpf.Extensions;

public static class FolderExtensions
{
    public static bool IsHiddenFromUiFolderName(this string folderName)
    {
        return folderName == "Favorite Recipients";
    }
}
