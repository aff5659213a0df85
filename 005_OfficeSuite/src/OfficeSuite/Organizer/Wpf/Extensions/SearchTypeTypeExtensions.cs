/*
 * Maps each SearchType value to its localized description from OfficeStrings; only four values are
 * handled, and any other value throws ArgumentException, so a new enum member needs its own case
 * here.
 */
using System;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Localization.Resources;


namespace OfficeSuite.Organizer.Wpf.Extensions;

public static class SearchTypeTypeExtensions
{
    public static string ToDescription(this SearchType searchType)
    {
        return searchType switch
        {
            SearchType.CurrentFolder => OfficeStrings.OSM_SearchCurrentFolder,
            SearchType.CurrentFolderAndSubFolders => OfficeStrings.OSM_SearchCurrentFolderAndSubFolders,
            SearchType.CurrentAccount => OfficeStrings.OSM_SearchAccount,
            SearchType.AllAccounts => OfficeStrings.OSM_SearchAllAccounts,
            _ => throw new ArgumentException($"Unsupported value SearchType value '{searchType}'"),
        };
    }
}
