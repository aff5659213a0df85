/*
 * Maps each SortType value to a localized string from OfficeStrings, with the cases grouped into
 * email, calendar and contact sorts.
 */
using System;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Localization.Resources;


namespace OfficeSuite.Organizer.Wpf.Extensions;

public static class SortTypeTypeExtensions
{
    /// <summary>
    /// The switch has no shared fallback text, so each sort value must have its own arm, or it
    /// reaches the throwing default.
    /// </summary>
    public static string ToDescription(this SortType sortType)
    {
        return sortType switch
        {
            //email
            SortType.DateReceived => OfficeStrings.OSM_GridViewReceivedColumn,
            SortType.DateSent => OfficeStrings.OSM_GridViewSentColumn,
            SortType.Subject => OfficeStrings.OSM_GridViewSubjectColumn,
            SortType.From => OfficeStrings.OSM_GridViewFromColumn,
            SortType.To => OfficeStrings.OSM_GridViewToColumn,
            SortType.HasAttachments => OfficeStrings.OSM_GridViewAttachmentsColumn,
            SortType.IsDraft => OfficeStrings.OSM_GridViewDraftsColumn,
            SortType.IsFlagged => OfficeStrings.OSM_GridViewFlaggedColumn,
            SortType.IsUnread => OfficeStrings.OSM_GridViewUnreadColumn,
            SortType.Size => OfficeStrings.OSM_GridViewSizeColumn,
            SortType.Importance => OfficeStrings.OSM_GridViewImportanceColumn,

            //calendar
            SortType.Summary => OfficeStrings.OSM_CalendarSearchViewSummaryColumn,
            SortType.Location => OfficeStrings.OSM_CalendarSearchViewLocationColumn,
            SortType.AppointmentType => string.Empty,
            SortType.StartDate => OfficeStrings.OSM_CalendarSearchViewStartDateColumn,
            SortType.EndDate => OfficeStrings.OSM_CalendarSearchViewEndDateColumn,
            SortType.Status => OfficeStrings.OSM_CalendarSearchViewStatusColumn,
            SortType.Folder => OfficeStrings.OSM_CalendarSearchViewFolderColumn,

            //contacts
            SortType.ContactName => OfficeStrings.OSM_ContactsSortByNameColumn,
            SortType.ContactEmail => OfficeStrings.OSM_ContactsSortByEmailColumn,

            _ => throw new ArgumentException($"Unsupported value SearchType value '{sortType}'"),
        };
    }
}
