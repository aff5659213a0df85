/*
 * Proxy implementation of IOldMicrosoftStoreSettings that keeps no state of its own. Every
 * property access and every PropertyChanged subscription goes to InterfaceProxyBase, together with
 * the member name and the interface that declares it. The getters cast the returned object to the
 * property type. GetPropertyInfo describes the same four properties by name and type.
 */
#nullable enable
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using OfficeSuite.BrivoVia.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MiraLor.Settings.UWP
{
	internal class IOldMicrosoftStoreSettingsImpl : InterfaceProxyBase, INotifyPropertyChanged, IOldMicrosoftStoreSettings
	{
		private static List<PropertyInfo> propertyInfos;
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				InvokeEventAdd("PropertyChanged", value, typeof(INotifyPropertyChanged));
			}
			remove
			{
				InvokeEventRemove("PropertyChanged", value, typeof(INotifyPropertyChanged));
			}
		}
		public DateTime LastFeaturesRefreshUtc
		{
			get
			{
				// Unboxing to DateTime throws if the interceptor returns null or a boxed value of
				// another type.
				return (DateTime)InvokePropertyGetter("LastFeaturesRefreshUtc", typeof(IOldMicrosoftStoreSettings));
			}
			set
			{
				InvokePropertySetter("LastFeaturesRefreshUtc", value, typeof(IOldMicrosoftStoreSettings));
			}
		}
		/// <summary>
		/// The three collection properties have no setter, so callers can obtain each collection
		/// but never replace it.
		/// </summary>
		public IItemCollection<string> OccupiedPurchasesForAnonymous
		{
			get
			{
				return (IItemCollection<string>)InvokePropertyGetter("OccupiedPurchasesForAnonymous", typeof(IOldMicrosoftStoreSettings));
			}
		}
		public IItemCollection<string> OccupiedPurchasesForAccounts
		{
			get
			{
				return (IItemCollection<string>)InvokePropertyGetter("OccupiedPurchasesForAccounts", typeof(IOldMicrosoftStoreSettings));
			}
		}
		public IItemCollection<IPurchaseInfoSettings> StoredPurchases
		{
			get
			{
				return (IItemCollection<IPurchaseInfoSettings>)InvokePropertyGetter("StoredPurchases", typeof(IOldMicrosoftStoreSettings));
			}
		}
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			// The list is built on the first call, and the same list is returned afterwards.
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
				propertyInfos.Add(new PropertyInfo("LastFeaturesRefreshUtc", typeof(DateTime), null, null));
				propertyInfos.Add(new PropertyInfo("OccupiedPurchasesForAnonymous", typeof(IItemCollection<string>), null, null));
				propertyInfos.Add(new PropertyInfo("OccupiedPurchasesForAccounts", typeof(IItemCollection<string>), null, null));
				propertyInfos.Add(new PropertyInfo("StoredPurchases", typeof(IItemCollection<IPurchaseInfoSettings>), null, null));
			}
			return propertyInfos;
		}
		public IOldMicrosoftStoreSettingsImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
	}
}
