/*
 * Converts a type-name string to a Type, first through Type.GetType and then by resolving the name
 * inside ItemsControl's assembly, so unqualified names of types in that assembly still resolve. It
 * returns null when no lookup succeeds.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;

namespace OfficeSuite.Framework.Wpf;

public class TypeTypeConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return sourceType.IsAssignableFrom(typeof(string));
    }

    public override object? ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        var type = Type.GetType((string)value, false);
        if (type == null)
        {
            type = this.GetTypeFromAssembly(value.ToString(), typeof(ItemsControl));
        }

        if (type == null)
        {
            type = this.GetTypeFromAssembly(value.ToString(), typeof(ItemsControl));
        }

        return type;
    }

    private Type? GetTypeFromAssembly(string? typeName, Type knownType)
    {
        // Swaps ItemsControl's full name inside its assembly-qualified name; e.g.
        // 'System.Windows.Controls.ListBox' keeps the same assembly part.
        return Type.GetType(knownType.AssemblyQualifiedName.Replace(knownType.FullName, typeName), false);
    }
}
