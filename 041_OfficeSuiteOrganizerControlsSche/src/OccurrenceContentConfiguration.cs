/*
 * Bundles the start, middle and end content flags chosen for one occurrence part.
 */
namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal record struct OccurrenceContentConfiguration(OccurrenceStartPartContents StartPartContents, OccurrenceMidPartContents MidPartContents, OccurrenceEndPartContents EndPartContents);
}
