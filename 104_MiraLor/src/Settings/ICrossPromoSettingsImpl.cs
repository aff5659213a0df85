/*
 * Exposes cross-promotion settings as typed properties with no fields of their own. Every read and
 * write is passed by property name and declaring interface to InterfaceProxyBase and its
 * interceptor. GetPropertyInfo describes the same two properties with their types.
 */
using System;
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;


namespace MiraLor.Settings
{
    internal class ICrossPromoSettingsImpl : InterfaceProxyBase, ICrossPromoSettings
    {
        public ICrossPromoSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        #region ICrossPromoSettings
        public Boolean GotItClicked
        {
            get
            {
                // The base result is unboxed to Boolean, so it must be a boxed bool; null or any
                // other type throws here.
                return (Boolean)InvokePropertyGetter("GotItClicked", typeof(ICrossPromoSettings));
            }
            set
            {
                InvokePropertySetter("GotItClicked", value, typeof(ICrossPromoSettings));
            }
        }
        public DateTime LastTimeAutoDisplayed
        {
            get
            {
                return (DateTime)InvokePropertyGetter("LastTimeAutoDisplayed", typeof(ICrossPromoSettings));
            }
            set
            {
                InvokePropertySetter("LastTimeAutoDisplayed", value, typeof(ICrossPromoSettings));
            }
        }
        #endregion


        #region static Get Info


        /// <summary>
        /// Built on the first GetPropertyInfo call and shared by all instances after that.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                
                // Each name must match the string its accessor passes, and each type must match
                // the cast that accessor applies.
                propertyInfos.Add(new PropertyInfo("GotItClicked", typeof(bool), null, null));
                propertyInfos.Add(new PropertyInfo("LastTimeAutoDisplayed", typeof(DateTime), null, null));
            }

            return propertyInfos;
        }
        #endregion
    }
}
