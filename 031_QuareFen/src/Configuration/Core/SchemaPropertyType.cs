/*
 * Kinds of schema property; None is first, so it is value 0 and the enum's default.
 */
namespace QuareFen.Configuration.Core;

public enum SchemaPropertyType
{
    None,

    Object,

    Value,

    Array,
}
