/*
 * Keeps single-sign-on account settings in a JSON file through a generic settings base class,
 * which works with a generated proxy object for the settings interface rather than a plain class.
 * The settings class answers the base class's three lookups: which proxy to create, how to
 * describe each type involved, and which properties the interface has. The proxy forwards every
 * property and event access by name to the interceptor it receives at construction. Its static
 * property list is built on first request and reused after that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using QuareFen.Core.Contracts.Interfaces;
using ModuleTypeInfo = QuareFen.Configuration.Core.TypeInfo;
using ModulePropertyInfo = QuareFen.Configuration.Core.Box.PropertyInfo;

namespace MiraLor.SingleSign;

public class SingleSignSetting : JsonSettings<IOldSingleSignInfo>
{
    public SingleSignSetting(ILogger logger, string fileName)
        : base(logger, fileName)
    {
    }

    protected override object CreateInterfaceProxy(Type type, InterfaceInterceptor interfaceInterceptor)
    {
        // Only this one interface is supported, so any other requested type throws.
        if (type == typeof(IOldSingleSignInfo))
            return new IOldSingleSignInfoImpl(interfaceInterceptor);

        throw new InvalidOperationException("Invalid interface type");
    }

    protected override ModuleTypeInfo CreateTypeInfo(Type type)
    {
        if (type == typeof(IOldSingleSignInfo))
            return new ModuleTypeInfo(type, null, false, true, false);

        if (type == typeof(string))
            return new ModuleTypeInfo(type, null, false, false, false);

        if (type == typeof(OfficeSuite.BrivoVia.Data.LoginKind))
            return new ModuleTypeInfo(type, null, false, false, false);

        if (type == typeof(INotifyPropertyChanged))
            return new ModuleTypeInfo(type, null, false, true, false);

        // Any type not listed above throws here, so a property of a new type needs its own case.
        throw new InvalidOperationException("Type mapping was not found");
    }

    protected override IEnumerable<ModulePropertyInfo> GetPropertyInfo(Type type)
    {
        if (type == typeof(IOldSingleSignInfo))
            return IOldSingleSignInfoImpl.GetPropertyInfo();

        throw new InvalidOperationException("Invalid interface type");
    }
}

internal class IOldSingleSignInfoImpl : InterfaceProxyBase, INotifyPropertyChanged, IOldSingleSignInfo
{
    /// <summary>
    /// Shared by all proxy instances; it stays null until GetPropertyInfo first runs.
    /// </summary>
    static List<ModulePropertyInfo> propertyInfos;

    public IOldSingleSignInfoImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
    {
    }

    public event PropertyChangedEventHandler? PropertyChanged
    {
        // Event subscriptions are passed to the interceptor under the event's name.
        add => InvokeEventAdd("PropertyChanged", value, typeof(INotifyPropertyChanged));
        remove => InvokeEventRemove("PropertyChanged", value, typeof(INotifyPropertyChanged));
    }

    public string? AccountId
    {
        // The interceptor returns an object that is cast here, and the name must match an entry in
        // GetPropertyInfo.
        get => (string?)InvokePropertyGetter("AccountId", typeof(IOldSingleSignInfo));
        set => InvokePropertySetter("AccountId", value, typeof(IOldSingleSignInfo));
    }

    public string? Token
    {
        get => (string?)InvokePropertyGetter("Token", typeof(IOldSingleSignInfo));
        set => InvokePropertySetter("Token", value, typeof(IOldSingleSignInfo));
    }

    public OfficeSuite.BrivoVia.Data.LoginKind LoginType
    {
        get => (OfficeSuite.BrivoVia.Data.LoginKind)InvokePropertyGetter("LoginType", typeof(IOldSingleSignInfo));
        set => InvokePropertySetter("LoginType", value, typeof(IOldSingleSignInfo));
    }

    public static IEnumerable<ModulePropertyInfo> GetPropertyInfo()
    {
        // Later calls skip this block and return the same list.
        if (propertyInfos is null)
        {
            propertyInfos = new List<ModulePropertyInfo>();
            propertyInfos.Add(new ModulePropertyInfo("AccountId", typeof(string), null, null));
            propertyInfos.Add(new ModulePropertyInfo("Token", typeof(string), null, null));
            propertyInfos.Add(new ModulePropertyInfo("LoginType", typeof(OfficeSuite.BrivoVia.Data.LoginKind), null, null));
        }

        return propertyInfos;
    }
}
