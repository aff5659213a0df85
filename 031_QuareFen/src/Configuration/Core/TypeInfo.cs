using System;

namespace QuareFen.Configuration.Core;

/// <summary>
/// How a type met in a settings tree is stored: a plain value, a settings interface (a nested object with its
/// own proxy) or an item collection of <see cref="ItemType"/>.
/// </summary>
public class TypeInfo
{
    public TypeInfo(Type type, Type itemType = null, bool isCollection = false, bool isInterface = false, bool isNullable = false)
    {
        Type = type;
        ItemType = itemType;
        IsCollection = isCollection;
        IsInterface = isInterface;
        IsNullable = isNullable;
    }

    public Type Type { get; }

    public Type ItemType { get; }

    public bool IsCollection { get; }

    public bool IsInterface { get; }

    public bool IsNullable { get; }
}
