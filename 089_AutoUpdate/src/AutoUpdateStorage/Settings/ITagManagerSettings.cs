/*
 * Backs the ITagManagerSettings interface with a proxy that routes its one DateTime property
 * through the base class's interceptor calls, keyed by property name and the interface type.
 * GetPropertyInfo describes that property as metadata, built on its first call and kept in a
 * static list shared by every instance.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;
using System;
using System.Collections.Generic;

namespace AutoUpdate.AutoUpdateStorage.Settings
{
    internal class ITagManagerSettingsImpl : InterfaceProxyBase, ITagManagerSettings
    {
        static List<PropertyInfo> propertyInfos;

        public ITagManagerSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        { }
        public DateTime TagManagerLastCheckTime
        {
            // The getter casts whatever the interceptor returns to DateTime, so the stored value
            // must be a boxed DateTime.
            get => (DateTime)InvokePropertyGetter(nameof(ITagManagerSettings.TagManagerLastCheckTime), typeof(ITagManagerSettings));
            set => InvokePropertySetter(nameof(ITagManagerSettings.TagManagerLastCheckTime), value, typeof(ITagManagerSettings));
        }
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo(nameof(ITagManagerSettings.TagManagerLastCheckTime), typeof(DateTime), null, null));
            }

            return propertyInfos;
        }
    }

    public interface ITagManagerSettings
    {
        DateTime TagManagerLastCheckTime { get; set; }
    }
}
