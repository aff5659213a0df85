/*
 * Gives the partial calendar settings definitions class a public constructor that adds no setup of
 * its own.
 */
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Calendar.Common
{
	public partial class CalendarAccountSettingsDefinitions : AccountSettingsDefinitions
	{
	    public CalendarAccountSettingsDefinitions()
	    {
	    }
	}
}
