/*
 * Describes a schema property: its name, JSON name, kind and parent, which may be null.
 */
namespace QuareFen.Configuration.Core;

internal interface IDynamicProperty
{
    string Name { get; }

    string JsonName { get; }

    SchemaPropertyType Type { get; }

    IDynamicProperty? Parent { get; }
}
