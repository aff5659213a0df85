using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace MiraLor.Utils.SharedSettings;

/// <summary>
/// A settings file read as a tree of named groups and values, through <c>dynamic</c>:
/// <c>settings.PDF.IsUseLogicalPageNumbers</c>. A group that isn't there reads as an empty group, and
/// a value that isn't there as null (the default of a value type when converted to one), unless the
/// group's initializer gives a default; assigning a value creates its groups. <see cref="Save"/>
/// writes the whole tree back to the file.
/// </summary>
public class SharedSettings : SettingsGroup
{
    private readonly string filePath;

    public SharedSettings(string filePath)
        : base(Load(filePath), null, null)
    {
        this.filePath = filePath;
    }

    public void Save()
    {
        string directory = Path.GetDirectoryName(filePath);
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);

        using var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
        new BinaryFormatter().Serialize(stream, Values);
    }

    private static Dictionary<string, object> Load(string filePath)
    {
        if (!File.Exists(filePath))
            return new Dictionary<string, object>();

        using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        return stream.Length == 0 ? new Dictionary<string, object>() : (Dictionary<string, object>)new BinaryFormatter().Deserialize(stream);
    }
}

/// <summary>
/// One group of a <see cref="SharedSettings"/> tree.
/// </summary>
public class SettingsGroup : DynamicObject
{
    private readonly SettingsGroup parent;
    private readonly string name;
    private Dictionary<string, object> values;
    private CreateDefaultValueForPropertyDelegate initializer;

    protected SettingsGroup(Dictionary<string, object> values, SettingsGroup parent, string name)
    {
        this.values = values;
        this.parent = parent;
        this.name = name;
    }

    protected Dictionary<string, object> Values => values;

    /// <summary>
    /// Gives the defaults of the values of this group that aren't stored.
    /// </summary>
    public void SetInitializer(CreateDefaultValueForPropertyDelegate createDefaultValue)
    {
        initializer = createDefaultValue;
    }

    public override bool TryGetMember(GetMemberBinder binder, out object result)
    {
        if (values != null && values.TryGetValue(binder.Name, out object value))
        {
            result = value is Dictionary<string, object> group ? new SettingsGroup(group, this, binder.Name) : value;
            return true;
        }

        result = initializer?.Invoke(binder.Name) ?? new SettingsGroup(null, this, binder.Name);
        return true;
    }

    public override bool TrySetMember(SetMemberBinder binder, object value)
    {
        EnsureStored()[binder.Name] = value is SettingsGroup group ? group.EnsureStored() : value;
        return true;
    }

    /// <summary>
    /// A group that holds nothing converts to null, or to the default of a value type.
    /// </summary>
    public override bool TryConvert(ConvertBinder binder, out object result)
    {
        result = binder.Type.IsValueType && Nullable.GetUnderlyingType(binder.Type) == null ? Activator.CreateInstance(binder.Type) : null;
        return true;
    }

    private Dictionary<string, object> EnsureStored()
    {
        if (values == null)
        {
            Dictionary<string, object> parentValues = parent.EnsureStored();
            if (parentValues.TryGetValue(name, out object stored) && stored is Dictionary<string, object> group)
                values = group;
            else
                parentValues[name] = values = new Dictionary<string, object>();
        }
        return values;
    }
}
