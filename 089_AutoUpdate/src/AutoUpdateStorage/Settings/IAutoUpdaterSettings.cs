/*
 * Implements IAutoUpdaterSettings as a proxy whose one property forwards get and set by name to
 * the interceptor, and publishes a static description of that property for the JSON settings
 * mapping.
 */
using MiraLor.TagManager;
using QuareFen.Configuration;
using PropertyNameAttribute = QuareFen.Configuration.PropertyNameAttribute;
using QuareFen.Configuration.Core.Box;
using QuareFen.Configuration.Core;
using System.ComponentModel;
using System.Collections.Generic;
using MiraLor.Settings;

namespace AutoUpdate.AutoUpdateStorage.Settings;

internal class IAutoUpdaterSettingsImpl : InterfaceProxyBase, IAutoUpdaterSettings
{
    /// <summary>
    /// Built on the first call to GetPropertyInfo and returned again on every later call.
    /// </summary>
    private static List<PropertyInfo> propertyInfos;

    public IAutoUpdaterSettingsImpl(InterfaceInterceptor interfaceInterceptor)
        : base(interfaceInterceptor)
    {
    }

    public IOldTagManagerSettings TagManagerSettings
    {
        // Uses the same property name string as the entry added in GetPropertyInfo.
        get { return (IOldTagManagerSettings)base.InvokePropertyGetter("TagManagerSettings", typeof(IAutoUpdaterSettings)); }
        set { base.InvokePropertySetter("TagManagerSettings", value, typeof(IAutoUpdaterSettings)); }
    }

    public static IEnumerable<PropertyInfo> GetPropertyInfo()
    {
        if (propertyInfos == null)
        {
            propertyInfos = new List<PropertyInfo>();
            // The null attributes give no renamed JSON key and no default value.
            propertyInfos.Add(new PropertyInfo("TagManagerSettings", typeof(IOldTagManagerSettings), (PropertyNameAttribute)null, (DefaultValueAttribute)null));
        }

        return propertyInfos;
    }
}

public interface IAutoUpdaterSettings
{
    IOldTagManagerSettings TagManagerSettings { get; set; }
}
