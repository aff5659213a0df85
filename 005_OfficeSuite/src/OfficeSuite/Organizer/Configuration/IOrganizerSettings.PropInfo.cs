/*
 * Lazily builds and caches descriptors for the four settings sections, each typed by its section
 * interface.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Configuration
{
	internal partial class IOrganizerSettingsImpl
	{
		private static List<PropertyInfo> propertyInfos = null;

		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
				// Sections get no default value; the null last argument leaves that slot empty.
				propertyInfos.Add(new PropertyInfo("GeneralSettings", typeof(IOldGeneralSettings), null, null));
				propertyInfos.Add(new PropertyInfo("CalendarSettings", typeof(IOldCalendarSettings), null, null));
				propertyInfos.Add(new PropertyInfo("MailSettings", typeof(IOldMailSettings), null, null));
				propertyInfos.Add(new PropertyInfo("EmojiSettings", typeof(IOldEmojiSettings), null, null));
			}
			return propertyInfos;
		}
	}
}
