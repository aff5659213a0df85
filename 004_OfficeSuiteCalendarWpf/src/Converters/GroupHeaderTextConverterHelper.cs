/*
 * Produces the header text for a group of items, choosing how to read the group object from the
 * active sort type. Date sorts are delegated to a shared DateGroupToTextProvider. Text sorts fall
 * back to placeholder headers when the text is blank, and enum-based sorts turn the stored integer
 * back into an enum. Each branch casts the group directly, so a group that does not match the sort
 * type throws InvalidCastException.
 */
using QuareFen.Localization.Resources;
using OfficeSuite.Calendar.Wpf.Resources.DataTemplates;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Resources;
using OfficeSuite.Organizer.Wpf.DataVirtualization.Groups;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Resources.DataTemplates;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using CommonServiceLocator;

namespace OfficeSuite.Calendar.Wpf.Converters;

internal class GroupHeaderTextConverterHelper
{
    /// <summary>
    /// Resolved through the ServiceLocator each time a helper is constructed, so the locator must
    /// be configured before any helper is created.
    /// </summary>
    private ILocalizationService localization = ServiceLocator.Current.GetInstance<ILocalizationService>();
    /// <summary>
    /// Static, so one provider is shared by all helper instances.
    /// </summary>
    private static DateGroupToTextProvider dateGroupToTextProvider = new DateGroupToTextProvider();

    public object GetGroupHeaderText(SortType sortType, object group)
    {
        object result = null;

        if (group != null)
        {
            if (sortType == SortType.StartDate || sortType == SortType.EndDate)
            {
                var dateGroup = (DateGroup)group;

                return dateGroupToTextProvider.GetGroupHeaderText(dateGroup.Type, dateGroup.Date);
            }
            else if (sortType == SortType.Subject)
            {
                var stringGroup = (StringGroup)group;

                // Null, empty and whitespace-only subjects all share one placeholder header.
                if (string.IsNullOrWhiteSpace(stringGroup.Text))
                {
                    return OfficeStrings.OSM_CalendarSearchViewNoSummaryHeaderText;
                }

                return stringGroup.Text;
            }
            else if (sortType == SortType.Location)
            {
                var stringGroup = (StringGroup)group;

                if (string.IsNullOrWhiteSpace(stringGroup.Text))
                    return OfficeStrings.OSM_CalendarSearchViewNoLocationHeaderText;

                return stringGroup.Text;
            }
            else if (sortType == SortType.AppointmentType)
            {
                var enumGroup = (EnumGroup)group;
                // EnumGroup stores the value as an int. Recurrent and Meeting get their own
                // headers, and every other type, including unknown numbers, reads as an event.
                AppointmentTypeLight appointmentType = (AppointmentTypeLight)enumGroup.IntValue;

                if (appointmentType == AppointmentTypeLight.Recurrent)
                    return OfficeStrings.OSM_CalendarSearchViewRecurringHeaderText;
                else if (appointmentType == AppointmentTypeLight.Meeting)
                    return OfficeStrings.OSM_CalendarSearchViewMeetingHeaderText;
                else
                    return OfficeStrings.OSM_CalendarSearchViewEventHeaderText;
            }
            else if (sortType == SortType.ParticipationStatus)
            {
                var enumGroup = (EnumGroup)group;
                ParticipationStatusLight participationStatus = (ParticipationStatusLight)enumGroup.IntValue;

                return AppointmentLocalizationHelper.GetParticipationStatusString(participationStatus);
            }
        }

        // Reached only when group is null or the sort type has no branch, and in that case gives
        // null.
        return result;
    }
}
