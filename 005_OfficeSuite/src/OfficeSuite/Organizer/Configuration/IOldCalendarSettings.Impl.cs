/*
 * Calendar settings exposed as a proxy: every property get and set, and the PropertyChanged
 * subscription, pass their member name and declaring interface to InterfaceProxyBase, which hands
 * them to the interceptor given to the constructor. The class holds no values of its own, and its
 * getters unbox the returned object straight to the property type. The names used here are the
 * same strings that GetPropertyInfo, in the other half of this partial class, lists with their
 * defaults.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Configuration;

namespace OfficeSuite.Organizer.Configuration
{
	partial class IOldCalendarSettingsImpl : InterfaceProxyBase, IOldCalendarSettings
	{
		public IOldCalendarSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
		{
		}

		/// <summary>
		/// Handlers are passed to the interceptor under INotifyPropertyChanged rather than kept in
		/// a field here.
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

		public int FirstDayOfWeek
		{
			get
			{
				// Unboxing needs a boxed Int32; a boxed long or a null would throw instead of
				// converting.
				return (int)InvokePropertyGetter("FirstDayOfWeek", typeof(IOldCalendarSettings));
			}
			set
			{
				InvokePropertySetter("FirstDayOfWeek", value, typeof(IOldCalendarSettings));
			}
		}

		public long WorkTimeStartTicks
		{
			get
			{
				return (long)InvokePropertyGetter("WorkTimeStartTicks", typeof(IOldCalendarSettings));
			}
			set
			{
				InvokePropertySetter("WorkTimeStartTicks", value, typeof(IOldCalendarSettings));
			}
		}

		public long WorkTimeEndTicks
		{
			get
			{
				return (long)InvokePropertyGetter("WorkTimeEndTicks", typeof(IOldCalendarSettings));
			}
			set
			{
				InvokePropertySetter("WorkTimeEndTicks", value, typeof(IOldCalendarSettings));
			}
		}

		public System.Globalization.CalendarWeekRule FirstWeekOfYear
		{
			get
			{
				return (System.Globalization.CalendarWeekRule)InvokePropertyGetter("FirstWeekOfYear", typeof(IOldCalendarSettings));
			}
			set
			{
				InvokePropertySetter("FirstWeekOfYear", value, typeof(IOldCalendarSettings));
			}
		}

		/// <summary>
		/// Default duration of a cell selected in week/day view
		/// </summary>
		public long DefaultEventDurationTicks
		{
			get
			{
				return (long)InvokePropertyGetter("DefaultEventDurationTicks", typeof(IOldCalendarSettings));
			}
			set
			{
				InvokePropertySetter("DefaultEventDurationTicks", value, typeof(IOldCalendarSettings));
			}
		}

	}
}
