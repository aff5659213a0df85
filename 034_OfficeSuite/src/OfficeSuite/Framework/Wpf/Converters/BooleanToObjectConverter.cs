/*
 * Configures the shared boolean converter with null for both result values.
 */
namespace OfficeSuite.Framework.Wpf.Converters;

public class BooleanToObjectConverter: BooleanConverter<object>
{
    public BooleanToObjectConverter(): base(null, null)
    {
    }
}
