/*
 * Win-back settings as proxy properties: a 64-bit expiration value and two nested display-settings
 * objects of the same interface type. One is named for a dialog and one for a banderol. All three
 * are read and written through InterfaceProxyBase by name, and GetPropertyInfo lists them with
 * their types.
 */
using System;
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;


namespace MiraLor.Settings
{
    internal class IPdfExtraWinBackSettingsImpl : InterfaceProxyBase, IPdfExtraWinBackSettings
    {
        public IPdfExtraWinBackSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        #region IPdfExtraWinBackSettings
        public Int64 ExpirationTime
        {
            get
            {
                // No unit is shown here. The cast throws if the base returns anything other than a
                // boxed long.
                return (Int64)InvokePropertyGetter("ExpirationTime", typeof(IPdfExtraWinBackSettings));
            }
            set
            {
                InvokePropertySetter("ExpirationTime", value, typeof(IPdfExtraWinBackSettings));
            }
        }
        public IPdfExtraWinBackDisplaySettings DialogSettings
        {
            get
            {
                // Both nested properties share one interface type and differ only in their name
                // strings. A mistyped name would route to the wrong property or to an unknown one.
                return (IPdfExtraWinBackDisplaySettings)InvokePropertyGetter("DialogSettings", typeof(IPdfExtraWinBackSettings));
            }
            set
            {
                InvokePropertySetter("DialogSettings", value, typeof(IPdfExtraWinBackSettings));
            }
        }
        public IPdfExtraWinBackDisplaySettings BanderolSettings
        {
            get
            {
                return (IPdfExtraWinBackDisplaySettings)InvokePropertyGetter("BanderolSettings", typeof(IPdfExtraWinBackSettings));
            }
            set
            {
                InvokePropertySetter("BanderolSettings", value, typeof(IPdfExtraWinBackSettings));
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
                
                // typeof(long) is the same type as the Int64 the accessor uses.
                propertyInfos.Add(new PropertyInfo("ExpirationTime", typeof(long), null, null));
                propertyInfos.Add(new PropertyInfo("DialogSettings", typeof(IPdfExtraWinBackDisplaySettings), null, null));
                propertyInfos.Add(new PropertyInfo("BanderolSettings", typeof(IPdfExtraWinBackDisplaySettings), null, null));
            }

            return propertyInfos;
        }
        #endregion
    }
}
