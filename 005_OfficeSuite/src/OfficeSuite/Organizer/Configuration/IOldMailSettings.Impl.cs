/*
 * Proxy for the mail settings: WaitBeforeSetUnseenDelay and PropertyChanged pass by name to the
 * interceptor given to the constructor, and nothing is stored here.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Configuration;

namespace OfficeSuite.Organizer.Configuration
{
	partial class IOldMailSettingsImpl : InterfaceProxyBase, IOldMailSettings
	{
		public IOldMailSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
		{
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				InvokeEventAdd("PropertyChanged", value, typeof(INotifyPropertyChanged));
			}

			remove
			{
				InvokeEventRemove("PropertyChanged", value, typeof(INotifyPropertyChanged));
			}
		}

		public double WaitBeforeSetUnseenDelay
		{
			get
			{
				// The default is supplied as a double (3.0), so this unboxing matches; a boxed int
				// 3 would throw InvalidCastException.
				return (double)InvokePropertyGetter("WaitBeforeSetUnseenDelay", typeof(IOldMailSettings));
			}
			set
			{
				InvokePropertySetter("WaitBeforeSetUnseenDelay", value, typeof(IOldMailSettings));
			}
		}
	}
}
