/*
 * Lazily builds and caches the single descriptor for RecentEmojis, a string property.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;
using System.Collections.Generic;
using System.ComponentModel;

namespace OfficeSuite.Organizer.Configuration
{
	internal partial class IOldEmojiSettingsImpl
	{
		private static List<PropertyInfo> propertyInfos = null;

		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
				// The default is a list of emoji separated by '+'.
				propertyInfos.Add(new PropertyInfo("RecentEmojis", typeof(string), null, new System.ComponentModel.DefaultValueAttribute("😀+🤣+🙂+😉+🥰+😘+😋+😐+👋+👍+🤝+👏")));
			}
			return propertyInfos;
		}
	}
}
