/*
 * Proxy with one DateTime setting, the last check time. It is read and written through
 * InterfaceProxyBase by name and listed by the static GetPropertyInfo.
 */
using System;
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;


namespace MiraLor.Settings
{
    internal class ITagManagerSettingsImpl : InterfaceProxyBase, ITagManagerSettings
    {
        public ITagManagerSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        #region ITagManagerSettings
        public DateTime TagManagerLastCheckTime
        {
            get
            {
                // This is an unboxing cast, so the base must return a boxed DateTime or this
                // throws.
                return (DateTime)InvokePropertyGetter("TagManagerLastCheckTime", typeof(ITagManagerSettings));
            }
            set
            {
                InvokePropertySetter("TagManagerLastCheckTime", value, typeof(ITagManagerSettings));
            }
        }
        #endregion


        #region static Get Info


        /// <summary>
        /// Created on the first GetPropertyInfo call and returned unchanged afterwards.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                
                // The name string must equal the one the accessors pass.
                propertyInfos.Add(new PropertyInfo("TagManagerLastCheckTime", typeof(DateTime), null, null));
            }

            return propertyInfos;
        }
        #endregion
    }
}
