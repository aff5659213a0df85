using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json.Linq;

namespace QuareFen.Configuration.Core;

/// <summary>
/// Keeps the values of one settings proxy in its node of the settings store: a value that was never set reads
/// as its declared default, a nested settings interface or item collection reads as a proxy over its own node,
/// and a change raises PropertyChanged on the proxy.
/// </summary>
public sealed class InterfaceInterceptor
{
    private readonly IJsonStore store;
    private readonly Dictionary<string, Delegate> handlers = new Dictionary<string, Delegate>();

    internal InterfaceInterceptor(IJsonStore store, JContainer node, Type type)
    {
        this.store = store;
        Node = node;
        Type = type;
    }

    internal JContainer Node { get; }

    internal Type Type { get; }

    internal InterfaceProxyBase Proxy { get; set; }

    internal object GetValue(string name, Type interfaceType)
    {
        var property = store.FindProperty(Type, name);
        var node = (JObject)Node;
        var typeInfo = store.GetTypeInfo(property.Type);
        if (typeInfo.IsInterface)
        {
            // A nested settings object or collection that is missing, or stored in another form, starts empty.
            var child = node[property.JsonName] as JContainer;
            if (child == null || child is JArray != typeInfo.IsCollection)
            {
                child = typeInfo.IsCollection ? new JArray() : new JObject();
                node[property.JsonName] = child;
            }

            return store.GetProxy(child, property.Type);
        }

        return ReadValue(node[property.JsonName], property.Type, property.DefaultValue);
    }

    internal void SetValue(string name, object value, Type interfaceType)
    {
        var property = store.FindProperty(Type, name);
        var node = (JObject)Node;
        if (!store.GetTypeInfo(property.Type).IsInterface && Equals(GetValue(name, interfaceType), value))
        {
            return;
        }

        node[property.JsonName] = ToToken(value);
        store.MarkChanged();
        (handlers.TryGetValue(nameof(INotifyPropertyChanged.PropertyChanged), out var handler) ? handler as PropertyChangedEventHandler : null)
            ?.Invoke(Proxy, new PropertyChangedEventArgs(name));
    }

    internal void AddHandler(string name, Delegate value)
    {
        handlers.TryGetValue(name, out var handler);
        handlers[name] = Delegate.Combine(handler, value);
    }

    internal void RemoveHandler(string name, Delegate value)
    {
        if (handlers.TryGetValue(name, out var handler))
        {
            handlers[name] = Delegate.Remove(handler, value);
        }
    }

    internal object ReadItem(JToken token, Type type)
    {
        return store.GetTypeInfo(type).IsInterface ? store.GetProxy((JContainer)token, type) : ReadValue(token, type, null);
    }

    /// <summary>
    /// A settings proxy is stored as its own node, so one made by the proxy factory is bound into the tree.
    /// </summary>
    internal JToken ToToken(object value)
    {
        return value switch
        {
            null => JValue.CreateNull(),
            InterfaceProxyBase proxy => proxy.Interceptor.Node,
            _ => JToken.FromObject(value),
        };
    }

    internal void MarkChanged()
    {
        store.MarkChanged();
    }

    /// <summary>
    /// A stored value that does not convert to the property's type reads as the default, as a missing one does.
    /// </summary>
    private object ReadValue(JToken token, Type type, DefaultValueAttribute defaultValue)
    {
        if (token != null && token.Type != JTokenType.Null)
        {
            try
            {
                return token.ToObject(type);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is Newtonsoft.Json.JsonException || e is OverflowException)
            {
                store.Logger?.LogWarn($"Settings value '{token.Path}' is not a {type.Name}; its default is used", e);
            }
        }

        var value = defaultValue?.Value;
        if (value == null)
        {
            return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        }

        return type.IsInstanceOfType(value) ? value : JToken.FromObject(value).ToObject(type);
    }
}
