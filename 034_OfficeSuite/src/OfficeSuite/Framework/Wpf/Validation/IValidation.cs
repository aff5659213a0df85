/*
 * Validates a named property's value, with EnableValidation as an on/off switch.
 */
namespace OfficeSuite.Framework.Wpf.Validation;

public interface IValidation
{
    bool EnableValidation { get; }
    bool Validate(string propertyName, object value);
}
