using System;
using QuareFen.Configuration.Core;

namespace QuareFen.Configuration;

/// <summary>
/// Base of the generated settings proxies: each accessor hands its name and interface type to the interceptor,
/// which keeps the value in the settings store.
/// </summary>
public abstract class InterfaceProxyBase
{
    protected InterfaceProxyBase(InterfaceInterceptor interfaceInterceptor)
    {
        Interceptor = interfaceInterceptor;
        interfaceInterceptor.Proxy = this;
    }

    internal InterfaceInterceptor Interceptor { get; }

    protected object InvokePropertyGetter(string name, Type interfaceType)
    {
        return Interceptor.GetValue(name, interfaceType);
    }

    protected void InvokePropertySetter(string name, object value, Type interfaceType)
    {
        Interceptor.SetValue(name, value, interfaceType);
    }

    protected void InvokeEventAdd(string name, Delegate value, Type interfaceType)
    {
        Interceptor.AddHandler(name, value);
    }

    protected void InvokeEventRemove(string name, Delegate value, Type interfaceType)
    {
        Interceptor.RemoveHandler(name, value);
    }
}
