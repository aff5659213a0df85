/*
 * Supplies the type mapping for a JSON settings store whose root is IAutoUpdaterSettings. For each
 * type it is asked about, the base class calls these overrides to get a proxy, type metadata or a
 * property list. Each override answers only for the types it names and throws
 * InvalidOperationException for any other type.
 */
using AutoUpdate.AutoUpdateStorage.Settings;
using QuareFen.Configuration;
using PropertyNameAttribute = QuareFen.Configuration.PropertyNameAttribute;
using System;
using System.Collections.Generic;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using QuareFen.Core.Contracts.Interfaces;

namespace AutoUpdate.AutoUpdateStorage;

internal class AutoUpdateJsonSettings : JsonSettings<IAutoUpdaterSettings>
{
    public AutoUpdateJsonSettings(ILogger logger, string fileName)
        : base(logger, fileName)
    {
    }

    /// <summary>
    /// Wraps the interceptor in the matching concrete proxy, so reads and writes of interface
    /// properties go through InvokePropertyGetter and InvokePropertySetter.
    /// </summary>
    protected override object CreateInterfaceProxy(Type type, InterfaceInterceptor interfaceInterceptor)
    {
        if (type == typeof(IAutoUpdaterSettings))
        {
            return new IAutoUpdaterSettingsImpl(interfaceInterceptor);
        }
        else if (type == typeof(MiraLor.Settings.IOldTagManagerSettings))
        {
            return new MiraLor.Settings.IOldTagManagerSettingsImpl(interfaceInterceptor);
        }

        throw new InvalidOperationException("Invalid interface type");
    }

    /// <summary>
    /// IOldTagManagerSettings is mapped as well because the root interface exposes it as a
    /// property; DateTime gets metadata here but has no proxy or property list.
    /// </summary>
    protected override TypeInfo CreateTypeInfo(Type type)
    {
        if (type == typeof(IAutoUpdaterSettings))
        {
            return new TypeInfo(type, null, false, true, false);
        }
        else if (type == typeof(MiraLor.Settings.IOldTagManagerSettings))
        {
            return new TypeInfo(type, null, false, true, false);
        }
        else if (type == typeof(DateTime))
        {
            return new TypeInfo(type, null, false, false, false);
        }

        throw new InvalidOperationException("Type mapping was not found");
    }

    /// <summary>
    /// The lists come from the static GetPropertyInfo of each proxy class and are built on first
    /// use.
    /// </summary>
    protected override IEnumerable<PropertyInfo> GetPropertyInfo(Type type)
    {
        if (type == typeof(IAutoUpdaterSettings))
        {
            return IAutoUpdaterSettingsImpl.GetPropertyInfo();
        }
        else if (type == typeof(MiraLor.Settings.IOldTagManagerSettings))
        {
            return MiraLor.Settings.IOldTagManagerSettingsImpl.GetPropertyInfo();
        }

        throw new InvalidOperationException("Invalid interface type");
    }
}
