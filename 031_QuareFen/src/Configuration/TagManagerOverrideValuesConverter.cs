using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace QuareFen.Configuration;

/// <summary>
/// Converts a <see cref="XElement"/> into a sequence of <see cref="TagManagerOverrideVariable"/>.
/// </summary>
public class TagManagerOverrideValuesConverter: IValueConverter<IReadOnlyList<TagManagerOverrideVariable>>
{
    /// <inheritdoc cref="IValueConverter{TValue}"/>
    public IReadOnlyList<TagManagerOverrideVariable> Convert(object value)
    {
        if (value is not XElement element)
        {
            return [];
        }

        // Each direct child becomes one pair, with the element's local name as the key and its
        // text as the value. Namespaces are dropped, and duplicate names are kept in document
        // order.
        return element.Elements()
            .Select(child => new TagManagerOverrideVariable(child.Name.LocalName, child.Value))
            .ToList();
    }
}
