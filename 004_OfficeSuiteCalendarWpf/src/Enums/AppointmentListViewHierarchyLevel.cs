/*
 * Hierarchy levels for the appointment list view. GroupItem is 0 and AppointmentItem is explicitly
 * 2, so no member has the value 1.
 */
namespace OfficeSuite.Calendar.Wpf.Enums
{
    internal enum AppointmentListViewHierarchyLevel
    {
        GroupItem,
        AppointmentItem = GroupItem + 2
    }
}
