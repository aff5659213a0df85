using System;
using System.ComponentModel;

namespace QuareFen.Configuration.Core.Box;

/// <summary>
/// Describes one property of a settings interface: its name, type, stored name and default value.
/// </summary>
public class PropertyInfo
{
    public PropertyInfo(string name, Type type, PropertyNameAttribute propertyName, DefaultValueAttribute defaultValue)
    {
        Name = name;
        Type = type;
        JsonName = propertyName?.Name ?? name;
        DefaultValue = defaultValue;
    }

    public string Name { get; }

    public Type Type { get; }

    /// <summary>
    /// The name under which the value is kept in the store.
    /// </summary>
    public string JsonName { get; }

    /// <summary>
    /// Null when the property declares no default; it then reads as the default of its type.
    /// </summary>
    public DefaultValueAttribute DefaultValue { get; }
}
