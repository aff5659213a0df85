/*
 * Lazily builds and caches the descriptor list for the general settings; the list is created once,
 * and later calls return the same instance.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;
using System.Collections.Generic;
using System.ComponentModel;

namespace OfficeSuite.Organizer.Configuration
{
	internal partial class IOldGeneralSettingsImpl
	{
		private static List<PropertyInfo> propertyInfos = null;

		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
				propertyInfos.Add(new PropertyInfo("PerformIsDefaultMailClientCheckOnStartup", typeof(bool), null, new System.ComponentModel.DefaultValueAttribute(true)));
				// The null default here matches the interface, which declares no DefaultValue for
				// ShowThreads or MailLayoutOptions.
				propertyInfos.Add(new PropertyInfo("ShowThreads", typeof(bool), null, null));
				propertyInfos.Add(new PropertyInfo("PromptForConfirmPermanentDeleteOfMessage", typeof(bool), null, new System.ComponentModel.DefaultValueAttribute(true)));
				propertyInfos.Add(new PropertyInfo("MailLayoutOptions", typeof(int), null, null));
			}
			return propertyInfos;
		}
	}
}
