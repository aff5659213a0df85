using System;
using System.Reflection;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Extensions;

/// <summary>
/// The proxy that an ItemCollection puts around an items source view that is no CollectionView of
/// its own (WPF's internal CollectionViewProxy), read through reflection by the type names of the
/// values that WPF keeps; null where the collection holds no such proxy.
/// </summary>
internal sealed class ItemCollectionCollectionViewProxyProvider
{
    public ItemCollectionCollectionViewProxyProvider(ItemCollection itemCollection)
    {
        object proxy = FindValue(itemCollection, "CollectionViewProxy");
        CollectionViewProxy = proxy is null ? null : new CollectionViewProxyReader(proxy);
    }

    public CollectionViewProxyReader? CollectionViewProxy { get; }

    /// <summary>
    /// The first field value of the owner, its base classes included, whose type has the given name.
    /// </summary>
    internal static object FindValue(object owner, string typeName)
    {
        for (Type type = owner.GetType(); type is not null; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                object value = field.GetValue(owner);

                if (value?.GetType().Name == typeName)
                {
                    return value;
                }
            }
        }

        return null;
    }
}

/// <summary>
/// The indexer (WPF's internal IndexedEnumerable) that a collection view proxy enumerates its
/// source through; null until the proxy has made one.
/// </summary>
internal sealed class CollectionViewProxyReader
{
    public CollectionViewProxyReader(object proxy)
    {
        object indexer = ItemCollectionCollectionViewProxyProvider.FindValue(proxy, "IndexedEnumerable");
        Indexer = indexer is null ? null : new IndexedEnumerableReader(indexer);
    }

    public IndexedEnumerableReader? Indexer { get; }
}

/// <summary>
/// The filter callback that an indexer asks of every item it enumerates.
/// </summary>
internal sealed class IndexedEnumerableReader
{
    private readonly object indexer;
    private readonly FieldInfo filterCallbackField;

    public IndexedEnumerableReader(object indexer)
    {
        this.indexer = indexer;
        filterCallbackField = Array.Find(indexer.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
            field => field.FieldType == typeof(Predicate<object>));
    }

    public Predicate<object>? FilterCallback
    {
        get => (Predicate<object>)filterCallbackField?.GetValue(indexer);
        set => filterCallbackField?.SetValue(indexer, value);
    }
}
