/*
 * Validation callback with the same value-and-culture shape as WPF's ValidationRule.Validate,
 * returning a ValidationResult.
 */
using System.Windows.Controls;
using System.Globalization;

namespace MiraLor.MSValidation
{
    public delegate ValidationResult ValidationDelegate(object value, CultureInfo cultureInfo);
}
