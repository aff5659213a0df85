namespace OfficeSuite.Organizer.Controls.ScheduleView;

public static class AppointmentsContainerTypeExtensions
{
    /// <summary>
    /// The month grid lays occurrences out in rows; the days view and its header in time columns.
    /// </summary>
    public static bool IsMonthsView(this AppointmentsContainerType containerType)
        => containerType == AppointmentsContainerType.FullMonthsView;
}
