/*
 * Platform warning state: a skip flag, a display counter and the time of the last display. Each is
 * passed by name to InterfaceProxyBase with IPlatformWarningSettings as the declaring type. A
 * lazily built static list describes all three.
 */
using System;
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;


namespace MiraLor.Settings
{
    internal class IPlatformWarningSettingsImpl : InterfaceProxyBase, IPlatformWarningSettings
    {
        public IPlatformWarningSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        #region IPlatformWarningSettings
        public Boolean SkipWarning
        {
            get
            {
                // This is an unboxing cast, so a null or non-bool value from the base throws.
                return (Boolean)InvokePropertyGetter("SkipWarning", typeof(IPlatformWarningSettings));
            }
            set
            {
                InvokePropertySetter("SkipWarning", value, typeof(IPlatformWarningSettings));
            }
        }
        public Int32 DisplayCount
        {
            get
            {
                // The count is only stored here. Incrementing it takes a separate get and then a
                // set by the caller.
                return (Int32)InvokePropertyGetter("DisplayCount", typeof(IPlatformWarningSettings));
            }
            set
            {
                InvokePropertySetter("DisplayCount", value, typeof(IPlatformWarningSettings));
            }
        }
        public DateTime LastDisplay
        {
            get
            {
                // IRateUsSettingsImpl also uses the name LastDisplay; the two differ only in the
                // interface type passed with the name.
                return (DateTime)InvokePropertyGetter("LastDisplay", typeof(IPlatformWarningSettings));
            }
            set
            {
                InvokePropertySetter("LastDisplay", value, typeof(IPlatformWarningSettings));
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
                
                // Names and types must mirror the accessors above.
                propertyInfos.Add(new PropertyInfo("SkipWarning", typeof(bool), null, null));
                propertyInfos.Add(new PropertyInfo("DisplayCount", typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo("LastDisplay", typeof(DateTime), null, null));
            }

            return propertyInfos;
        }
        #endregion
    }
}
