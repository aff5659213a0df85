/*
 * Proxy implementation of IPurchaseInfoSettings, the element type of StoredPurchases in
 * IOldMicrosoftStoreSettings. Each of the nine properties passes its name to InterfaceProxyBase,
 * with IPurchaseInfoSettings as the declaring type. Seven of them can be read and written, while
 * Features and Available only expose their collections. GetPropertyInfo lists the same names and
 * types in the same order.
 */
#nullable enable
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using OfficeSuite.BrivoVia.Data;
using MiraLor.WindowsStore.Settings;
using System;
using System.Collections.Generic;

namespace MiraLor.Settings.UWP
{
	internal class IPurchaseInfoSettingsImpl : InterfaceProxyBase, IPurchaseInfoSettings
	{
		private static List<PropertyInfo> propertyInfos;
		public string InAppId
		{
			get
			{
				// Reference-type getters use a plain cast, so a null from the interceptor comes
				// back as null rather than throwing.
				return (string)InvokePropertyGetter("InAppId", typeof(IPurchaseInfoSettings));
			}
			set
			{
				InvokePropertySetter("InAppId", value, typeof(IPurchaseInfoSettings));
			}
		}
		public PurchaseInfoStatus Status
		{
			get
			{
				return (PurchaseInfoStatus)InvokePropertyGetter("Status", typeof(IPurchaseInfoSettings));
			}
			set
			{
				InvokePropertySetter("Status", value, typeof(IPurchaseInfoSettings));
			}
		}
		public DateTime Expires
		{
			get
			{
				return (DateTime)InvokePropertyGetter("Expires", typeof(IPurchaseInfoSettings));
			}
			set
			{
				InvokePropertySetter("Expires", value, typeof(IPurchaseInfoSettings));
			}
		}
		public string PlanName
		{
			get
			{
				return (string)InvokePropertyGetter("PlanName", typeof(IPurchaseInfoSettings));
			}
			set
			{
				InvokePropertySetter("PlanName", value, typeof(IPurchaseInfoSettings));
			}
		}
		public long StorageSize
		{
			get
			{
				// The cast is an unbox, so it needs exactly a boxed long: a boxed int such as 5
				// throws InvalidCastException, and null throws NullReferenceException.
				return (long)InvokePropertyGetter("StorageSize", typeof(IPurchaseInfoSettings));
			}
			set
			{
				InvokePropertySetter("StorageSize", value, typeof(IPurchaseInfoSettings));
			}
		}
		public int StorageTier
		{
			get
			{
				// Likewise, StorageTier needs a boxed int; a boxed long fails even when the number
				// fits.
				return (int)InvokePropertyGetter("StorageTier", typeof(IPurchaseInfoSettings));
			}
			set
			{
				InvokePropertySetter("StorageTier", value, typeof(IPurchaseInfoSettings));
			}
		}
		public string StorageTitle
		{
			get
			{
				return (string)InvokePropertyGetter("StorageTitle", typeof(IPurchaseInfoSettings));
			}
			set
			{
				InvokePropertySetter("StorageTitle", value, typeof(IPurchaseInfoSettings));
			}
		}
		/// <summary>
		/// Getter-only, like Available: callers receive the collection from the interceptor and
		/// cannot assign a new one.
		/// </summary>
		public IItemCollection<IFeature> Features
		{
			get
			{
				return (IItemCollection<IFeature>)InvokePropertyGetter("Features", typeof(IPurchaseInfoSettings));
			}
		}
		public IItemCollection<IFeature> Available
		{
			get
			{
				return (IItemCollection<IFeature>)InvokePropertyGetter("Available", typeof(IPurchaseInfoSettings));
			}
		}
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			// Filled once on the first call; later calls return the same nine-entry list.
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
				propertyInfos.Add(new PropertyInfo("InAppId", typeof(string), null, null));
				propertyInfos.Add(new PropertyInfo("Status", typeof(PurchaseInfoStatus), null, null));
				propertyInfos.Add(new PropertyInfo("Expires", typeof(DateTime), null, null));
				propertyInfos.Add(new PropertyInfo("PlanName", typeof(string), null, null));
				propertyInfos.Add(new PropertyInfo("StorageSize", typeof(long), null, null));
				propertyInfos.Add(new PropertyInfo("StorageTier", typeof(int), null, null));
				propertyInfos.Add(new PropertyInfo("StorageTitle", typeof(string), null, null));
				propertyInfos.Add(new PropertyInfo("Features", typeof(IItemCollection<IFeature>), null, null));
				propertyInfos.Add(new PropertyInfo("Available", typeof(IItemCollection<IFeature>), null, null));
			}
			return propertyInfos;
		}
		public IPurchaseInfoSettingsImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
	}
}
