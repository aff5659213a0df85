/*
 * Rate-us state as a proxy: four properties and a PropertyChanged event, all handed to
 * InterfaceProxyBase by member name and declaring interface. Subscriptions go to the base through
 * InvokeEventAdd and InvokeEventRemove, so this class keeps no handler list. GetPropertyInfo
 * describes only the four properties and leaves out the event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;


namespace MiraLor.Settings
{
    internal class IRateUsSettingsImpl : InterfaceProxyBase, IRateUsSettings, INotifyPropertyChanged
    {
        public IRateUsSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // The event is tagged with INotifyPropertyChanged, not IRateUsSettings, because
                // that is the interface declaring it.
                InvokeEventAdd("PropertyChanged", value, typeof(INotifyPropertyChanged));
            }
            remove
            {
                InvokeEventRemove("PropertyChanged", value, typeof(INotifyPropertyChanged));
            }
        }
        #endregion

        #region IRateUsSettings
        public Int32 ProductLaunches
        {
            get
            {
                // Unboxed from the base result, so a null there throws instead of giving zero.
                return (Int32)InvokePropertyGetter("ProductLaunches", typeof(IRateUsSettings));
            }
            set
            {
                InvokePropertySetter("ProductLaunches", value, typeof(IRateUsSettings));
            }
        }
        public DateTime LastDisplay
        {
            get
            {
                return (DateTime)InvokePropertyGetter("LastDisplay", typeof(IRateUsSettings));
            }
            set
            {
                InvokePropertySetter("LastDisplay", value, typeof(IRateUsSettings));
            }
        }
        public Int32 LastRatedSurveyVersion
        {
            get
            {
                // The two survey versions are stored side by side; nothing in this type compares
                // them.
                return (Int32)InvokePropertyGetter("LastRatedSurveyVersion", typeof(IRateUsSettings));
            }
            set
            {
                InvokePropertySetter("LastRatedSurveyVersion", value, typeof(IRateUsSettings));
            }
        }
        public Int32 CurrentSurveyVersion
        {
            get
            {
                return (Int32)InvokePropertyGetter("CurrentSurveyVersion", typeof(IRateUsSettings));
            }
            set
            {
                InvokePropertySetter("CurrentSurveyVersion", value, typeof(IRateUsSettings));
            }
        }
        #endregion


        #region static Get Info


        /// <summary>
        /// Null until the first GetPropertyInfo call, then shared by all callers.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                
                // Renaming a property means changing both its accessor strings and its entry here,
                // keeping the same order.
                propertyInfos.Add(new PropertyInfo("ProductLaunches", typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo("LastDisplay", typeof(DateTime), null, null));
                propertyInfos.Add(new PropertyInfo("LastRatedSurveyVersion", typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo("CurrentSurveyVersion", typeof(int), null, null));
            }

            return propertyInfos;
        }
        #endregion
    }
}
