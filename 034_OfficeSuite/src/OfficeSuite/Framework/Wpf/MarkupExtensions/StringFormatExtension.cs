/*
 * Markup extension that returns a string formatted once, at construction, from a composite format
 * and one to four string arguments. ProvideValue returns that stored string unchanged.
 */
using System;
using System.Windows.Markup;

namespace OfficeSuite.Framework.Wpf.MarkupExtensions;

[MarkupExtensionReturnType(typeof(string))]
public class StringFormatExtension : MarkupExtension
{
    private readonly string value;

    public StringFormatExtension(string format, string value)
    {
        // Formatting happens during construction. A malformed format, or a placeholder index
        // beyond the arguments given, throws while XAML builds the extension. For example,
        // ("{0}-{1}", "a", "b") stores "a-b".
        this.value = string.Format(format, value);
    }

    public StringFormatExtension(string format, string value1, string value2)
    {
        value = string.Format(format, value1, value2);
    }

    public StringFormatExtension(string format, string value1, string value2, string value3)
    {
        value = string.Format(format, value1, value2, value3);
    }

    public StringFormatExtension(string format, string value1, string value2, string value3, string value4)
    {
        // The four-argument case goes through the params-array overload of string.Format.
        value = string.Format(format, [value1, value2, value3, value4]);
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return value;
    }
}
