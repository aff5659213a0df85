/*
 * Proxy with one string setting, the version last shown. It is passed by name to
 * InterfaceProxyBase and described by the static GetPropertyInfo.
 */
using System;
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;


namespace MiraLor.Settings
{
    internal class IWhatIsNewSettingsImpl : InterfaceProxyBase, IWhatIsNewSettings
    {
        public IWhatIsNewSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        #region IWhatIsNewSettings
        public String ShowedVersion
        {
            get
            {
                // A reference cast, so a null from the base is returned as null.
                return (String)InvokePropertyGetter("ShowedVersion", typeof(IWhatIsNewSettings));
            }
            set
            {
                InvokePropertySetter("ShowedVersion", value, typeof(IWhatIsNewSettings));
            }
        }
        #endregion


        #region static Get Info


        /// <summary>
        /// Created on the first GetPropertyInfo call and shared afterwards.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                
                // The name and type mirror the accessors above.
                propertyInfos.Add(new PropertyInfo("ShowedVersion", typeof(string), null, null));
            }

            return propertyInfos;
        }
        #endregion
    }
}
