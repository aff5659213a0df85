/*
 * Holds rate-us prompt state as five typed properties. Their accessors pass the property name and
 * the IPdfExtraRateUsSettings type to InterfaceProxyBase instead of keeping fields.
 * GetPropertyInfo returns a cached list naming the same five properties with their CLR types. The
 * name strings are the only link between an accessor and its description, so the two must stay in
 * step.
 */
using System;
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;


namespace MiraLor.Settings
{
    internal class IPdfExtraRateUsSettingsImpl : InterfaceProxyBase, IPdfExtraRateUsSettings
    {
        public IPdfExtraRateUsSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        #region IPdfExtraRateUsSettings
        public String DoNotShowVersion
        {
            get
            {
                // This is a reference cast, so a null from the base passes through as null, unlike
                // the value-type properties below.
                return (String)InvokePropertyGetter("DoNotShowVersion", typeof(IPdfExtraRateUsSettings));
            }
            set
            {
                InvokePropertySetter("DoNotShowVersion", value, typeof(IPdfExtraRateUsSettings));
            }
        }
        public DateTime DoNotShowBeforeDate
        {
            get
            {
                // Unboxing to DateTime throws if the base returns null, so the base must supply a
                // DateTime for this name.
                return (DateTime)InvokePropertyGetter("DoNotShowBeforeDate", typeof(IPdfExtraRateUsSettings));
            }
            set
            {
                InvokePropertySetter("DoNotShowBeforeDate", value, typeof(IPdfExtraRateUsSettings));
            }
        }
        public Int32 OpenedDocuments
        {
            get
            {
                // The three document counters below follow the same pattern. As Int32 they cannot
                // hold a count above int.MaxValue.
                return (Int32)InvokePropertyGetter("OpenedDocuments", typeof(IPdfExtraRateUsSettings));
            }
            set
            {
                InvokePropertySetter("OpenedDocuments", value, typeof(IPdfExtraRateUsSettings));
            }
        }
        public Int32 SavedDocuments
        {
            get
            {
                return (Int32)InvokePropertyGetter("SavedDocuments", typeof(IPdfExtraRateUsSettings));
            }
            set
            {
                InvokePropertySetter("SavedDocuments", value, typeof(IPdfExtraRateUsSettings));
            }
        }
        public Int32 ConvertedDocuments
        {
            get
            {
                return (Int32)InvokePropertyGetter("ConvertedDocuments", typeof(IPdfExtraRateUsSettings));
            }
            set
            {
                InvokePropertySetter("ConvertedDocuments", value, typeof(IPdfExtraRateUsSettings));
            }
        }
        #endregion


        #region static Get Info


        /// <summary>
        /// Null until the first GetPropertyInfo call; every later call returns this same list.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                
                // Entries follow the declaration order of the properties above.
                propertyInfos.Add(new PropertyInfo("DoNotShowVersion", typeof(string), null, null));
                propertyInfos.Add(new PropertyInfo("DoNotShowBeforeDate", typeof(DateTime), null, null));
                propertyInfos.Add(new PropertyInfo("OpenedDocuments", typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo("SavedDocuments", typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo("ConvertedDocuments", typeof(int), null, null));
            }

            return propertyInfos;
        }
        #endregion
    }
}
