/*
 * Describes a named configuration entry of type T and, through SettingDefinition, a setting with a
 * default value and session and cloud-config flags. Encryption is accepted only when T is string;
 * the check runs in the base constructor, so a definition that breaks this rule throws while it is
 * being built.
 */
using System;

namespace OfficeSuite.Organizer.Common.Configuration;

public class KeyValueDefinition<T>
{
    public KeyValueDefinition(string name, bool isEncrypted = false)
    {
        if (isEncrypted && typeof(T) != typeof(string))
        {
            throw new NotSupportedException($"Encrypting values of type '{typeof(T)}' is not supported.");
        }

        this.Name = name;
        this.IsEncrypted = isEncrypted;
    }

    public string Name { get; }
    public bool IsEncrypted { get; }
}

public class SettingDefinition<T> : KeyValueDefinition<T>
{
    public SettingDefinition(string name, T defaultValue, bool isSession = false, bool isEncrypted = false, bool useCloudConfig = false)
        : base(name, isEncrypted)
    {
        this.DefaultValue = defaultValue;
        this.IsSession = isSession;
        this.UseCloudConfig = useCloudConfig;
    }

    public T DefaultValue { get; }
    public bool IsSession { get; }
    public bool UseCloudConfig { get; }
}
