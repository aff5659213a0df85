namespace OfficeSuite.Calendar.Controls.Wpf;

/// <summary>
/// The span that the calendar's month pane shows at a time.
/// </summary>
public enum DisplayMode
{
    Month,
    Day,
    Quarter,
    Year,
}
