/*
 * Proxy for promotions admission settings with a single string property, forwarded by name to
 * InterfaceProxyBase, plus a static description of it.
 */
using System;
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;


namespace MiraLor.Settings
{
    internal class IPromotionsAdmissionSettingsImpl : InterfaceProxyBase, IPromotionsAdmissionSettings
    {
        public IPromotionsAdmissionSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        #region IPromotionsAdmissionSettings
        public String AllowForVersion
        {
            get
            {
                // A reference cast, so a null from the base becomes a null string rather than an
                // exception.
                return (String)InvokePropertyGetter("AllowForVersion", typeof(IPromotionsAdmissionSettings));
            }
            set
            {
                InvokePropertySetter("AllowForVersion", value, typeof(IPromotionsAdmissionSettings));
            }
        }
        #endregion


        #region static Get Info


        /// <summary>
        /// Filled on the first GetPropertyInfo call and reused by every later call.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                
                // Must match the property name string and the String type used above.
                propertyInfos.Add(new PropertyInfo("AllowForVersion", typeof(string), null, null));
            }

            return propertyInfos;
        }
        #endregion
    }
}
