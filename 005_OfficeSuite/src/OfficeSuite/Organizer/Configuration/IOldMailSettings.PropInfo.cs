/*
 * Lazily builds and caches the one-entry descriptor list for the mail settings.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;
using System.Collections.Generic;
using System.ComponentModel;

namespace OfficeSuite.Organizer.Configuration
{
	internal partial class IOldMailSettingsImpl
	{
		private static List<PropertyInfo> propertyInfos = null;

		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
				// The cast to double gives the boxed default the property's exact type, as the
				// interface's DefaultValue(typeof(double), "3") does.
				propertyInfos.Add(new PropertyInfo("WaitBeforeSetUnseenDelay", typeof(double), null, new System.ComponentModel.DefaultValueAttribute((double)3)));
			}
			return propertyInfos;
		}
	}
}
