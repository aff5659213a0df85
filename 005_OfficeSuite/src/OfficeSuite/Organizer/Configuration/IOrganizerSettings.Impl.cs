/*
 * Root settings proxy whose four read-only properties fetch each settings section from the
 * interceptor by name. The casts are reference casts to the section interfaces, so a null result
 * passes through as null. There are no setters and no PropertyChanged event.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;
using System.Runtime.CompilerServices;

namespace OfficeSuite.Organizer.Configuration
{
	internal partial class IOrganizerSettingsImpl : InterfaceProxyBase, IOrganizerSettings
	{
		public IOrganizerSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
		{
		}

		/// <summary>
		/// Each read goes through the interceptor; nothing is cached here.
		/// </summary>
		public IOldGeneralSettings GeneralSettings
		{
			get
			{
				return (IOldGeneralSettings)InvokePropertyGetter("GeneralSettings", typeof(IOrganizerSettings));
			}
		}

		public IOldCalendarSettings CalendarSettings
		{
			get
			{
				return (IOldCalendarSettings)InvokePropertyGetter("CalendarSettings", typeof(IOrganizerSettings));
			}
		}

		public IOldMailSettings MailSettings
		{
			get
			{
				return (IOldMailSettings)InvokePropertyGetter("MailSettings", typeof(IOrganizerSettings));
			}
		}

		public IOldEmojiSettings EmojiSettings
		{
			get
			{
				return (IOldEmojiSettings)InvokePropertyGetter("EmojiSettings", typeof(IOrganizerSettings));
			}
		}
	}
}
