using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuareFen.Configuration.Core;
using QuareFen.Core.Contracts.Interfaces;
using PropertyInfo = QuareFen.Configuration.Core.Box.PropertyInfo;

namespace QuareFen.Configuration;

/// <summary>
/// Settings kept in a JSON file and read and written through the generated proxies of their interfaces. A
/// subclass maps each interface of its tree to its proxy, type description and property list.
/// </summary>
public abstract class JsonSettings<T> : IJsonSettings<T>, IJsonStore, IProxyFactory
    where T : class
{
    private readonly string fileName;
    private readonly JObject root;
    private readonly ConditionalWeakTable<JContainer, object> proxies = new ConditionalWeakTable<JContainer, object>();
    private readonly Dictionary<Type, TypeInfo> typeInfos = new Dictionary<Type, TypeInfo>();
    private readonly Dictionary<Type, Dictionary<string, PropertyInfo>> properties = new Dictionary<Type, Dictionary<string, PropertyInfo>>();
    private readonly object writeLock = new object();
    private bool changed;

    protected JsonSettings(ILogger logger, string fileName)
    {
        Logger = logger;
        this.fileName = fileName;
        root = Load();
    }

    public ILogger Logger { get; }

    public T ReadOnly => (T)GetProxy(root, typeof(T));

    public void Open(Action<T> action)
    {
        action(ReadOnly);
        Save();
    }

    public void Open(Action<IProxyFactory, T> action)
    {
        action(this, ReadOnly);
        Save();
    }

    public Task OpenAsync(Action<T> action)
    {
        action(ReadOnly);
        string changes = TakeChanges();
        return Task.Run(() => Write(changes));
    }

    public void Dispose()
    {
        Save();
    }

    public TypeInfo GetTypeInfo(Type type)
    {
        if (!typeInfos.TryGetValue(type, out var typeInfo))
        {
            typeInfos[type] = typeInfo = CreateTypeInfo(type);
        }

        return typeInfo;
    }

    IEnumerable<PropertyInfo> ITypeInfoProvider.GetPropertyInfo(Type type)
    {
        return GetPropertyInfo(type);
    }

    PropertyInfo IJsonStore.FindProperty(Type type, string name)
    {
        if (!properties.TryGetValue(type, out var byName))
        {
            properties[type] = byName = GetPropertyInfo(type).ToDictionary(property => property.Name);
        }

        return byName[name];
    }

    object IJsonStore.GetProxy(JContainer node, Type type)
    {
        return GetProxy(node, type);
    }

    void IJsonStore.MarkChanged()
    {
        changed = true;
    }

    TProxy IProxyFactory.Create<TProxy>()
    {
        return (TProxy)GetProxy(GetTypeInfo(typeof(TProxy)).IsCollection ? new JArray() : new JObject(), typeof(TProxy));
    }

    protected abstract object CreateInterfaceProxy(Type type, InterfaceInterceptor interfaceInterceptor);

    protected abstract TypeInfo CreateTypeInfo(Type type);

    protected abstract IEnumerable<PropertyInfo> GetPropertyInfo(Type type);

    private object GetProxy(JContainer node, Type type)
    {
        return proxies.GetValue(node, key => CreateInterfaceProxy(type, new InterfaceInterceptor(this, key, type)));
    }

    /// <summary>
    /// A missing or unreadable file gives empty settings, so every value reads as its default.
    /// </summary>
    private JObject Load()
    {
        try
        {
            if (File.Exists(fileName))
            {
                return JObject.Parse(File.ReadAllText(fileName));
            }
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
        {
            Logger?.LogError($"Settings file '{fileName}' could not be read", e);
        }

        return new JObject();
    }

    private void Save()
    {
        Write(TakeChanges());
    }

    /// <summary>
    /// The settings as they stand, when they changed since they were last written; otherwise null.
    /// </summary>
    private string TakeChanges()
    {
        if (!changed)
        {
            return null;
        }

        changed = false;
        return root.ToString();
    }

    private void Write(string text)
    {
        if (text == null)
        {
            return;
        }

        lock (writeLock)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            File.WriteAllText(fileName, text);
        }
    }
}
