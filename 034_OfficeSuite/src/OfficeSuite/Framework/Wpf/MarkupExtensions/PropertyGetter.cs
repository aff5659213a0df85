/*
 * Markup extension that returns the value of a named property read from its Source object when
 * XAML evaluates it. The property name is fixed at construction and must not be empty.
 */
using System;
using System.Windows.Markup;

namespace OfficeSuite.Framework.Wpf.MarkupExtensions;

public class PropertyGetter : MarkupExtension
{
    private readonly string propertyName;

    public PropertyGetter(string propertyName)
    {
        QuareFen.Guard.Against<ArgumentException>(string.IsNullOrEmpty(propertyName),
            "PropertyName cannot be null or empty string");

        this.propertyName = propertyName;
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        // Source is a settable property, so it can only be checked at evaluation time, not in the
        // constructor.
        QuareFen.Guard.ArgumentIsNotNull(Source);

        return Source.GetPropValue(propertyName);
    }

    public object Source { get; set; }
}
