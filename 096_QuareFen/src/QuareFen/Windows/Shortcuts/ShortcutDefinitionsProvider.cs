/*
 * Turns manifest application entries into shortcut definitions by joining each entry's Id against
 * a fixed table of shortcut file names and icon paths. Entries with no alias, or whose Id has no
 * table entry, produce nothing. For example, an entry with Id "PdfEditor" and any non-empty alias
 * yields a definition with file name "GalleTra.lnk" and icon "Images\GalleTra\PdfExtra.ico". The
 * other fields come from the entry itself.
 */
using QuareFen.Windows.Appx;

namespace QuareFen.Windows.Shortcuts;

public class ShortcutDefinitionsProvider : IShortcutDefinitionsProvider
{
    /// <summary>
    /// Keyed by application Id, not by file name, and matched case-sensitively because the
    /// dictionary uses the default ordinal string comparer.
    /// </summary>
    private readonly IReadOnlyDictionary<string, WindowsShortcutData> shortcutDataMap = new Dictionary<string, WindowsShortcutData>()
    {
        ["ElranexDocs"] = new WindowsShortcutData("ElranexDocs.lnk", "Images\\Documents\\Documents.ico"),
        ["TaldeTra"] = new WindowsShortcutData("TaldeTra.lnk", "Images\\Sheets\\Sheets.ico"),
        ["ElranexSlides"] = new WindowsShortcutData("ElranexSlides.lnk", "Images\\Slides\\Slides.ico"),
        ["ElranexMail"] = new WindowsShortcutData("ElranexMail.lnk", "Images\\Mail\\Mail.ico"),
        ["PdfEditor"] = new WindowsShortcutData("GalleTra.lnk", "Images\\GalleTra\\PdfExtra.ico"),
        ["TelreZo"] = new WindowsShortcutData("TelreZo.lnk", "Images\\TelreZo\\TelreZo.ico")
    };

    public IReadOnlyList<WindowsShortcutDefinition> GetShortcutDefinitions(IEnumerable<AppxApplicationEntry> applicationEntries)
    {
        List<WindowsShortcutDefinition> result = new List<WindowsShortcutDefinition>();
        // Aliasless entries are dropped before sorting, so the output order follows Alias under
        // the default culture-aware string comparison rather than the input order.
        foreach (AppxApplicationEntry applicationEntry in applicationEntries
            .Where(a => !string.IsNullOrEmpty(a.Alias))
            .OrderBy(a => a.Alias))
        {
            // Unmapped Ids are skipped without logging, so the list can be shorter than the input
            // or empty.
            if (shortcutDataMap.TryGetValue(applicationEntry.Id, out WindowsShortcutData shortcutData))
            {
                result.Add(new WindowsShortcutDefinition(
                    applicationEntry.Id, 
                    applicationEntry.ExecutableRelativePath, 
                    shortcutData.FileName, 
                    applicationEntry.Description, 
                    applicationEntry.Alias, 
                    shortcutData.IconRelativePathWindows10));
            }
        }

        return result;
    }

    private record WindowsShortcutData(string FileName, string IconRelativePathWindows10);
}
