/*
 * Implements the settings interface as a proxy: its one property reads and writes by name through
 * the base class's interceptor, and a static list describes that property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QuareFen.Configuration.Core.Box;
using QuareFen.Configuration.Box.Proxy;
using System.Runtime.CompilerServices;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;


#nullable enable
#pragma warning disable



namespace MiraLor.Settings
{
using ITagManagerSettings = global::MiraLor.Settings.ITagManagerSettings;

//-----------------start proxy definition for interface MiraLor.Settings.ITagManagerSettings----------------

class ITagManagerSettingsImpl : InterfaceProxyBase, ITagManagerSettings
{
    /// <summary>
    /// Built on the first call to GetPropertyInfo and then shared by every instance.
    /// </summary>
    static List<PropertyInfo> propertyInfos;

    public ITagManagerSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
    {
    }

    /// <summary>
    /// The getter unboxes the interceptor's result to DateTime, so a null or non-DateTime value
    /// throws at the cast.
    /// </summary>
    public DateTime TagManagerLastCheckTime { get { return (DateTime)InvokePropertyGetter("TagManagerLastCheckTime", typeof(ITagManagerSettings)); } set { InvokePropertySetter("TagManagerLastCheckTime", value, typeof(ITagManagerSettings)); } }

    public static IEnumerable<PropertyInfo> GetPropertyInfo()
    {

        if (propertyInfos == null)
        {
            propertyInfos = new List<PropertyInfo>();

            // Passes null for both attributes, so the entry carries no name attribute and no
            // default-value attribute.
            propertyInfos.Add(new PropertyInfo("TagManagerLastCheckTime", typeof(DateTime), (PropertyNameAttribute)null, (DefaultValueAttribute)null));

        }

        return propertyInfos;
    }
}

//-----------------end proxy definition for interface MiraLor.Settings.ITagManagerSettings----------------


}
