/*
 * Adds an extension for property setters that calls IValidation.Validate on the new value when
 * validation is enabled, then stores the value through SetProperty and returns that result.
 */
namespace OfficeSuite.Framework.Wpf.Validation;

public static class Extensions
{
    public static bool ValidateAndSet<T, TStorage>(this T instance, IValidation validation, ref TStorage field,
        TStorage value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        where T : IPropertySetter
    {
        if (validation.EnableValidation)
        {
            validation.Validate(propertyName, value);
        }

        return instance.SetProperty(ref field, value, propertyName);
    }
}
