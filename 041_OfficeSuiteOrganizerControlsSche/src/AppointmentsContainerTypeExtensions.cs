namespace OfficeSuite.Organizer.Controls.ScheduleView;

public static class AppointmentsContainerTypeExtensions
{
    /// <summary>
    /// The month grid lays occurrences out in rows; the days view and its header in time columns.
    /// </summary>
    public static bool IsMonthsView(this AppointmentsContainerType containerType)
        => containerType == AppointmentsContainerType.FullMonthsView;

    /// <summary>
    /// The cursor for resizing an occurrence: sideways where occurrences lie in rows, up and down in time columns.
    /// </summary>
    public static System.Windows.Input.Cursor GetAppointmentResizeCursor(this AppointmentsContainerType containerType)
        => containerType.IsMonthsView() ? System.Windows.Input.Cursors.SizeWE : System.Windows.Input.Cursors.SizeNS;
}

internal static class OrientationExtensions
{
    /// <summary>
    /// The cursor for dragging along the orientation.
    /// </summary>
    public static System.Windows.Input.Cursor ToCursor(this System.Windows.Controls.Orientation orientation)
        => orientation == System.Windows.Controls.Orientation.Horizontal ? System.Windows.Input.Cursors.SizeWE : System.Windows.Input.Cursors.SizeNS;
}
