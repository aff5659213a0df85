/*
 * Identifies the parts of the calendar layout; None is zero, the enum's default value.
 */
namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    public enum CalendarLayoutPartType
    {
        None,
        AccountItems,
        Thumb,
        Banderol,
        CalendarEvents
    }
}
