/*
 * Store settings proxy: a UTC refresh timestamp, three item collections and a PropertyChanged
 * event, all reached through InterfaceProxyBase by member name and declaring interface. Only the
 * timestamp has a setter, so callers work with the collection objects that the getters return.
 * GetPropertyInfo lists the four properties and leaves out the event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;


namespace MiraLor.Settings.UWP
{
    internal class IMicrosoftStoreSettingsImpl : InterfaceProxyBase, IMicrosoftStoreSettings, INotifyPropertyChanged
    {
        public IMicrosoftStoreSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Handlers are registered with the base under INotifyPropertyChanged, so this
                // class holds no delegate field.
                InvokeEventAdd("PropertyChanged", value, typeof(INotifyPropertyChanged));
            }
            remove
            {
                InvokeEventRemove("PropertyChanged", value, typeof(INotifyPropertyChanged));
            }
        }
        #endregion

        #region IMicrosoftStoreSettings
        public DateTime LastFeaturesRefreshUtc
        {
            get
            {
                // Utc appears only in the name; the setter accepts a DateTime of any Kind.
                return (DateTime)InvokePropertyGetter("LastFeaturesRefreshUtc", typeof(IMicrosoftStoreSettings));
            }
            set
            {
                InvokePropertySetter("LastFeaturesRefreshUtc", value, typeof(IMicrosoftStoreSettings));
            }
        }
        public IItemCollection<String> OccupiedPurchasesForAnonymous
        {
            get
            {
                // The two string collections differ only by name, so swapping the strings would
                // swap which collection callers receive.
                return (IItemCollection<String>)InvokePropertyGetter("OccupiedPurchasesForAnonymous", typeof(IMicrosoftStoreSettings));
            }
        }
        public IItemCollection<String> OccupiedPurchasesForAccounts
        {
            get
            {
                return (IItemCollection<String>)InvokePropertyGetter("OccupiedPurchasesForAccounts", typeof(IMicrosoftStoreSettings));
            }
        }
        public IItemCollection<IPurchaseInfoSettings> StoredPurchases
        {
            get
            {
                // Its elements are settings interfaces themselves, matching the
                // IItemCollection<IPurchaseInfoSettings> entry below.
                return (IItemCollection<IPurchaseInfoSettings>)InvokePropertyGetter("StoredPurchases", typeof(IMicrosoftStoreSettings));
            }
        }
        #endregion


        #region static Get Info


        /// <summary>
        /// Null until the first GetPropertyInfo call, then shared.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                
                // Each entry's name and type must match its accessor's string and cast.
                propertyInfos.Add(new PropertyInfo("LastFeaturesRefreshUtc", typeof(DateTime), null, null));
                propertyInfos.Add(new PropertyInfo("OccupiedPurchasesForAnonymous", typeof(IItemCollection<String>), null, null));
                propertyInfos.Add(new PropertyInfo("OccupiedPurchasesForAccounts", typeof(IItemCollection<String>), null, null));
                propertyInfos.Add(new PropertyInfo("StoredPurchases", typeof(IItemCollection<IPurchaseInfoSettings>), null, null));
            }

            return propertyInfos;
        }
        #endregion
    }
}
