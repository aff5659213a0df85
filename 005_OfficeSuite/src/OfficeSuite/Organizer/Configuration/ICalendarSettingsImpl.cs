/*
 * Implements the calendar settings interface as a proxy. Each property and the PropertyChanged
 * event hold no storage here; they forward to InterfaceProxyBase by name, tagged with the
 * interface that declares the member. GetPropertyInfo supplies a static, lazily built list of each
 * property's name, type and default. The name strings in the accessors match that list entry for
 * entry, so a rename must change both.
 */
namespace OfficeSuite.Organizer.Configuration
{
    using System.ComponentModel;
    using QuareFen.Configuration;
    using QuareFen.Configuration.Core;
    using QuareFen.Configuration.Core.Box;
    using System.Collections.Generic;

    internal class ICalendarSettingsImpl : InterfaceProxyBase, ICalendarSettings, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all instances, and null until the first GetPropertyInfo call fills it.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;

        public ICalendarSettingsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        {
        }

        /// <summary>
        /// No delegate field exists here. Add and remove go to the base, keyed by the event name
        /// and INotifyPropertyChanged rather than ICalendarSettings.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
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
                // InvokePropertyGetter returns object, and this cast unboxes it, which needs the
                // exact boxed type. A value boxed as long, or a null, would throw, so the metadata
                // entry declares typeof(int) to match.
                return (int)InvokePropertyGetter("FirstDayOfWeek", typeof(ICalendarSettings));
            }

            set
            {
                InvokePropertySetter("FirstDayOfWeek", value, typeof(ICalendarSettings));
            }
        }

        public long WorkTimeStartTicks
        {
            get
            {
                return (long)InvokePropertyGetter("WorkTimeStartTicks", typeof(ICalendarSettings));
            }

            set
            {
                InvokePropertySetter("WorkTimeStartTicks", value, typeof(ICalendarSettings));
            }
        }

        public long WorkTimeEndTicks
        {
            get
            {
                return (long)InvokePropertyGetter("WorkTimeEndTicks", typeof(ICalendarSettings));
            }

            set
            {
                InvokePropertySetter("WorkTimeEndTicks", value, typeof(ICalendarSettings));
            }
        }

        public System.Globalization.CalendarWeekRule FirstWeekOfYear
        {
            get
            {
                return (System.Globalization.CalendarWeekRule)InvokePropertyGetter("FirstWeekOfYear", typeof(ICalendarSettings));
            }

            set
            {
                InvokePropertySetter("FirstWeekOfYear", value, typeof(ICalendarSettings));
            }
        }

        public long DefaultEventDurationTicks
        {
            get
            {
                return (long)InvokePropertyGetter("DefaultEventDurationTicks", typeof(ICalendarSettings));
            }

            set
            {
                InvokePropertySetter("DefaultEventDurationTicks", value, typeof(ICalendarSettings));
            }
        }

        /// <summary>
        /// Builds the list on the first call only; later calls skip the block and return the same
        /// instance as IEnumerable.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                // Entries follow the properties' declaration order, and each second argument must
                // equal the type its getter casts to.
                propertyInfos.Add(new PropertyInfo("FirstDayOfWeek", typeof(int), null, new System.ComponentModel.DefaultValueAttribute(-1)));
                propertyInfos.Add(new PropertyInfo("WorkTimeStartTicks", typeof(long), null, new System.ComponentModel.DefaultValueAttribute(288000000000L)));
                // The start default, 288000000000L, is below this end default, 612000000000L, so
                // by default the work time starts before it ends.
                propertyInfos.Add(new PropertyInfo("WorkTimeEndTicks", typeof(long), null, new System.ComponentModel.DefaultValueAttribute(612000000000L)));
                // An enum-typed default, CalendarWeekRule.FirstDay, that matches both the declared
                // type and the FirstWeekOfYear getter's cast.
                propertyInfos.Add(new PropertyInfo("FirstWeekOfYear", typeof(System.Globalization.CalendarWeekRule), null, new System.ComponentModel.DefaultValueAttribute(System.Globalization.CalendarWeekRule.FirstDay)));
                propertyInfos.Add(new PropertyInfo("DefaultEventDurationTicks", typeof(long), null, new System.ComponentModel.DefaultValueAttribute(18000000000L)));
            }

            return propertyInfos;
        }
    }
}
