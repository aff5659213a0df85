/*
 * Builds template folder paths under a private root; interpolated constant strings are joined at
 * compile time, so DocumentsTemplates equals "Files/Documents/Templates".
 */
namespace QuareFen.Windows.Packages;

public static class PackageResourcesTemplatesPaths
{
    private const string Root = "Files";
    
    public const string DocumentsTemplates = $"{Root}/Documents/Templates";
    public const string SlidesTemplates = $"{Root}/Slides/Templates";
    public const string SheetsTemplates = $"{Root}/Sheets/Templates";
}
