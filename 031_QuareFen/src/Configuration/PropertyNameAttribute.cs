using System;

namespace QuareFen.Configuration;

/// <summary>
/// Gives the name under which a settings property is stored, when it differs from the property's own name.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class PropertyNameAttribute : Attribute
{
    public PropertyNameAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; }
}
