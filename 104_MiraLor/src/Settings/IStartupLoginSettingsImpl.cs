/*
 * Startup login prompt state: a display counter and the time of the last display. Each is passed
 * by name to InterfaceProxyBase, and a cached static list describes both properties.
 */
using System;
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;


namespace MiraLor.Settings
{
    internal class IStartupLoginSettingsImpl : InterfaceProxyBase, IStartupLoginSettings
    {
        public IStartupLoginSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        #region IStartupLoginSettings
        public Int32 DisplayCount
        {
            get
            {
                // Unboxing to Int32 throws if the base returns null or another boxed type, such as
                // a long.
                return (Int32)InvokePropertyGetter("DisplayCount", typeof(IStartupLoginSettings));
            }
            set
            {
                InvokePropertySetter("DisplayCount", value, typeof(IStartupLoginSettings));
            }
        }
        public DateTime LastDisplayed
        {
            get
            {
                // The name is LastDisplayed, not the LastDisplay used by other settings proxies,
                // and the string must match exactly.
                return (DateTime)InvokePropertyGetter("LastDisplayed", typeof(IStartupLoginSettings));
            }
            set
            {
                InvokePropertySetter("LastDisplayed", value, typeof(IStartupLoginSettings));
            }
        }
        #endregion


        #region static Get Info


        private static List<PropertyInfo> propertyInfos;
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                
                // Kept in the same order and with the same names as the accessors.
                propertyInfos.Add(new PropertyInfo("DisplayCount", typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo("LastDisplayed", typeof(DateTime), null, null));
            }

            return propertyInfos;
        }
        #endregion
    }
}
