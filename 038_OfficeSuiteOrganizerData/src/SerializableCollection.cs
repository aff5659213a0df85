/*
 * Keeps a set of values that round-trips through a single separator-delimited string. The raw text
 * is parsed into a HashSet only when a member first needs the items. ToString rebuilds the text
 * only after a change, converting each item with a TypeConverter for T that subclasses can
 * override.
 */
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Data;

public class SerializableCollectionDefaults
{
    public static readonly char[] DefaultValueSeparatorChar = ['|'];
    public static readonly string DefaultValueSeparatorStr = DefaultValueSeparatorChar[0].ToString();
}

public class SerializableCollection<T> : ICollection<T>, IReadOnlyCollection<T>
{
    /// <summary>
    /// Looked up once per closed generic type, and the same converter serves every instance.
    /// </summary>
    private static readonly TypeConverter converter;

    static SerializableCollection()
    {
        converter = TypeDescriptor.GetConverter(typeof(T));
    }

    /// <summary>
    /// Data cache - loaded on demand
    /// </summary>
    private HashSet<T>? data = null;

    /// <summary>
    /// Value as string
    /// </summary>
    private string? rawValue;

    public int Count
    {
        get
        {
            EnsureData();
            return data!.Count;
        }
    }

    private bool hasModificationsSinceLastSerialization = false;

    /// <summary>
    /// Unlike hasModificationsSinceLastSerialization, this flag is never cleared by the class, so
    /// it stays true after ToString.
    /// </summary>
    public bool IsDirty
    {
        get;
        private set;
    }


    public bool IsReadOnly => false;

    public SerializableCollection(string rawValue)
    {
        // A null raw value is stored as empty text, and empty text gives an empty set.
        this.rawValue = rawValue ?? string.Empty;
    }

    public SerializableCollection(IEnumerable<T> data)
    {
        AddRange(data);
    }


    /// <summary>
    /// Parses only once: text like "1|2|2" becomes the set {1, 2}, because duplicates collapse in
    /// the HashSet. Conversion failures therefore surface on first access, not in the constructor.
    /// </summary>
    private void EnsureData()
    {
        if (data == null)
        {
            if (!string.IsNullOrEmpty(rawValue))
            {
                var list = rawValue.Split(SerializableCollectionDefaults.DefaultValueSeparatorChar)
                        .Select(x => ConvertFromString(x));

                data = new HashSet<T>(list);
            }
            else
            {
                data = new HashSet<T>();
            }
        }
    }

    public void AddRange(IEnumerable<T> items)
    {
        EnsureData();

        foreach (T item in items)
        {
            data!.Add(item);
        }

        IsDirty = hasModificationsSinceLastSerialization = true;
    }

    /// <summary>
    /// Marks the collection changed even when the item was already present and the set did not
    /// grow.
    /// </summary>
    public void Add(T item)
    {
        EnsureData();
        data!.Add(item);
        IsDirty = hasModificationsSinceLastSerialization = true;
    }

    public void Clear()
    {
        EnsureData();

        // Clearing an empty set does not count as a change.
        if (data!.Count > 0)
        {
            IsDirty = hasModificationsSinceLastSerialization = true;
            data.Clear();
        }
    }

    public bool Contains(T item)
    {
        EnsureData();

        return data!.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        EnsureData();

        data!.CopyTo(array, arrayIndex);
    }

    public bool Remove(T item)
    {
        EnsureData();
        bool result = data!.Remove(item);

        if (result)
        {
            IsDirty = hasModificationsSinceLastSerialization = true;
        }

        return result;
    }

    public IEnumerator<T> GetEnumerator()
    {
        EnsureData();

        return data!.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    protected virtual T ConvertFromString(string rawValue)
    {
        return (T)converter.ConvertFromString(rawValue)!;
    }

    protected virtual string ConvertToString(T value)
    {
        return converter.ConvertToString(value)!;
    }

    /// <summary>
    /// The text is rejoined only when something changed since the last call, and it follows HashSet
    /// enumeration order, which may differ from the original text's order. The data! access relies
    /// on the flag, which is only true after a mutator has loaded the set.
    /// </summary>
    public override string ToString()
    {
        if(hasModificationsSinceLastSerialization)
        {
            rawValue = string.Join(SerializableCollectionDefaults.DefaultValueSeparatorStr, data!.Select(x => ConvertToString(x)));
            hasModificationsSinceLastSerialization = false;
        }

        return rawValue!;
    }
}
