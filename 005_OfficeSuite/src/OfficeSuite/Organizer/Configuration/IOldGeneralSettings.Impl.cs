/*
 * Proxy for the general settings that holds no state: each of the four properties and the
 * PropertyChanged subscription pass their name and declaring interface to the interceptor through
 * InterfaceProxyBase.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Configuration;

namespace OfficeSuite.Organizer.Configuration
{
	partial class IOldGeneralSettingsImpl : InterfaceProxyBase, IOldGeneralSettings
	{
		public IOldGeneralSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
		{
		}

		/// <summary>
		/// Subscriptions go to the interceptor, keyed by INotifyPropertyChanged, so no delegate
		/// list lives in this object.
		/// </summary>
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

		public bool PerformIsDefaultMailClientCheckOnStartup
		{
			get
			{
				// Unboxing to bool means a null result would throw NullReferenceException;
				// ShowThreads and MailLayoutOptions are listed with no default.
				return (bool)InvokePropertyGetter("PerformIsDefaultMailClientCheckOnStartup", typeof(IOldGeneralSettings));
			}
			set
			{
				InvokePropertySetter("PerformIsDefaultMailClientCheckOnStartup", value, typeof(IOldGeneralSettings));
			}
		}

		public bool ShowThreads
		{
			get
			{
				return (bool)InvokePropertyGetter("ShowThreads", typeof(IOldGeneralSettings));
			}
			set
			{
				InvokePropertySetter("ShowThreads", value, typeof(IOldGeneralSettings));
			}
		}

		public bool PromptForConfirmPermanentDeleteOfMessage
		{
			get
			{
				return (bool)InvokePropertyGetter("PromptForConfirmPermanentDeleteOfMessage", typeof(IOldGeneralSettings));
			}
			set
			{
				InvokePropertySetter("PromptForConfirmPermanentDeleteOfMessage", value, typeof(IOldGeneralSettings));
			}
		}

		/// <summary>
		/// Gets or sets the Mail Layout Options.
		/// </summary>
		public int MailLayoutOptions
		{
			get
			{
				// This is an unboxing cast to int, so the interceptor must return a boxed Int32
				// rather than another numeric type.
				return (int)InvokePropertyGetter("MailLayoutOptions", typeof(IOldGeneralSettings));
			}
			set
			{
				InvokePropertySetter("MailLayoutOptions", value, typeof(IOldGeneralSettings));
			}
		}

	}
}
