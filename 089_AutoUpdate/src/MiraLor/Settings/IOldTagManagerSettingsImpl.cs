/*
 * Proxy for a settings interface with one DateTime property, TagManagerLastCheckTime, whose getter
 * and setter go by name through the interceptor; GetPropertyInfo builds that property's
 * description list once.
 */
using System;
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;

namespace MiraLor.Settings
{
    internal class IOldTagManagerSettingsImpl : InterfaceProxyBase, IOldTagManagerSettings
    {
        /// <summary>
        /// Shared across instances and filled lazily on the first call.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;

        public IOldTagManagerSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor) { }
		public System.DateTime TagManagerLastCheckTime
		{
			// The cast unboxes the value, so the interceptor must return a DateTime.
			get { return (System.DateTime)InvokePropertyGetter("TagManagerLastCheckTime", typeof(IOldTagManagerSettings)); }
			set { InvokePropertySetter("TagManagerLastCheckTime", value, typeof(IOldTagManagerSettings)); }
		}
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
				propertyInfos.Add(new PropertyInfo("TagManagerLastCheckTime", typeof(System.DateTime), null, null));
			}
            return propertyInfos;
        }
    }
}
