/*
 * Sorts the cultures of the installed keyboard input languages into three script groups and
 * answers whether any installed language falls into a given group. The constructor reads the
 * installed input languages once and picks out East Asian and complex cultures by matching each
 * culture's LCID against two fixed lists. Every remaining culture counts as Latin. The groups are
 * stored as arrays, so an existing instance does not see input languages added or removed later.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace MiraLor.Controls.SideBars.ThemesSideBar;
public class LanguageUtils
{
    /// <summary>
    /// LCIDs are matched exactly against CultureInfo.LCID; a culture found in neither this list nor
    /// the complex list ends up in the Latin group.
    /// </summary>
    List<int> eastAsianScriptLanguages = new List<int>()
    {
        0x000411, 0x000412, 0x000804, 0x000c04, 0x001404, 0x001004, 0x000404
    };

    /* All LCE that are complex - https://learn.microsoft.com/en-us/openspecs/windows_protocols/ms-pcaps/1177e728-abed-48e8-8788-eb46526ebc6b */
    List<int> complexScriptLanguages = new List<int>()
    {
        0x001401, 0x003c01, 0x000c01, 0x000801, 0x002c01, 0x003401, 0x003001, 0x001001, 0x001801, 0x002001, 0x004001, 0x000401, 0x002801, 0x001c01, 0x003801, 0x002401, 0x000437, 0x00040d, 0x000445, 0x00041e, 0x00042a
    };

    public LanguageUtils()
    {
        // Computed first because all three grouped arrays below are filtered from it.
        InstalledLanguages = GetInstalledLanguages();

        EastAsianInstalledLanguages = InstalledLanguages
                   .Where(culture => eastAsianScriptLanguages.Contains(culture.LCID))
                   .ToArray();

        ComplexInstalledLanguages = InstalledLanguages
                    .Where(culture => complexScriptLanguages.Contains(culture.LCID))
                    .ToArray();

        // Latin is defined by exclusion: whatever is left after removing both other groups, so a
        // newly seen script lands here by default.
        LatinInstalledLanguages = InstalledLanguages
                    .Except(EastAsianInstalledLanguages)
                    .Except(ComplexInstalledLanguages)
                    .ToArray();
    }

    public IEnumerable<CultureInfo> InstalledLanguages { get; }

    public IEnumerable<CultureInfo> LatinInstalledLanguages { get; }

    public IEnumerable<CultureInfo> EastAsianInstalledLanguages { get; }

    public IEnumerable<CultureInfo> ComplexInstalledLanguages { get; }

    /// <summary>
    /// Returns false for any script type other than the three handled, and for a handled type with
    /// no installed language in its group.
    /// </summary>
    public bool HasScriptTypeLanguageInstalled(FontScriptType scriptType)
    {
        switch (scriptType)
        {
            case FontScriptType.Latin:
                return LatinInstalledLanguages.Count() > 0;
            case FontScriptType.EastAsian:
                return EastAsianInstalledLanguages.Count() > 0;
            case FontScriptType.Complex:
                return ComplexInstalledLanguages.Count() > 0;
            default:
                return false;
        }
    }

    private CultureInfo[] GetInstalledLanguages()
    {
        // The installed collection is copied into a typed array so LINQ can run on it; input
        // languages that share one culture collapse into a single CultureInfo through the second
        // Distinct.
        var createdLanguages = new InputLanguage[InputLanguage.InstalledInputLanguages.Count];
        InputLanguage.InstalledInputLanguages.CopyTo(createdLanguages, 0);

        return createdLanguages
               .Distinct()
               .Select(language => language.Culture)
               .Distinct()
               .ToArray();
    }
}
