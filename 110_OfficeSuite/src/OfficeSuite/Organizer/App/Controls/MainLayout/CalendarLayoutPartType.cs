/*
 * Names the parts of the calendar layout; None is the zero default.
 */
namespace OfficeSuite.Organizer.App.Controls.MainLayout;

public enum CalendarLayoutPartType
{
	None,
	AccountItems,
	Thumb,
	Banderol,
	CalendarEvents
}
