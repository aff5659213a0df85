/*
 * Proxy for the emoji settings: RecentEmojis is read and written only through the interceptor
 * given to the constructor, by name. Unlike the other settings proxies, it implements no
 * PropertyChanged event.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;
using System.Runtime.CompilerServices;
using System.Configuration;

namespace OfficeSuite.Organizer.Configuration
{
	partial class IOldEmojiSettingsImpl : InterfaceProxyBase, IOldEmojiSettings
	{
		public IOldEmojiSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
		{
		}

		/// <summary>
		/// Gets or sets the recently used emojis.
		/// </summary>
		public string RecentEmojis
		{
			get
			{
				return (string)InvokePropertyGetter("RecentEmojis", typeof(IOldEmojiSettings));
			}
			set
			{
				InvokePropertySetter("RecentEmojis", value, typeof(IOldEmojiSettings));
			}
		}
	}
}
