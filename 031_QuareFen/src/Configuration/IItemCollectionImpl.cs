using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using QuareFen.Configuration.Core;
using PropertyInfo = QuareFen.Configuration.Core.Box.PropertyInfo;

namespace QuareFen.Configuration;

/// <summary>
/// Proxy over an item collection kept in the settings store; items of a settings interface type are proxies
/// over their own nodes.
/// </summary>
internal class IItemCollectionImpl<T> : InterfaceProxyBase, IItemCollection<T>
{
    private static readonly List<PropertyInfo> propertyInfos = new List<PropertyInfo>();

    public IItemCollectionImpl(InterfaceInterceptor interfaceInterceptor)
        : base(interfaceInterceptor)
    {
    }

    private JArray Items => (JArray)Interceptor.Node;

    public int Count => Items.Count;

    public bool IsReadOnly => false;

    public static IEnumerable<PropertyInfo> GetPropertyInfo()
    {
        return propertyInfos;
    }

    public void Add(T item)
    {
        Items.Add(Interceptor.ToToken(item));
        Interceptor.MarkChanged();
    }

    public void Clear()
    {
        Items.Clear();
        Interceptor.MarkChanged();
    }

    public bool Contains(T item)
    {
        return Read().Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        Read().ToList().CopyTo(array, arrayIndex);
    }

    public bool Remove(T item)
    {
        int index = Read().ToList().IndexOf(item);
        if (index < 0)
        {
            return false;
        }

        Items.RemoveAt(index);
        Interceptor.MarkChanged();
        return true;
    }

    public IEnumerator<T> GetEnumerator()
    {
        return Read().GetEnumerator();
    }

    private IEnumerable<T> Read()
    {
        return Items.ToList().Select(token => (T)Interceptor.ReadItem(token, typeof(T)));
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
