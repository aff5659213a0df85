using GalreRex.Organizer.Common;

namespace GalreRex.Calendar.Common
{
	/// <summary>
	/// Adds no members, so calendar accounts expose exactly the inherited settings.
	/// </summary>
	public class CalendarAccountSettingsDefinitions : AccountSettingsDefinitions
	{
	    public CalendarAccountSettingsDefinitions()
	    {
	    }
	}
}
