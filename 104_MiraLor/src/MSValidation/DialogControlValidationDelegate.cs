/*
 * Validates a single dialog control and returns a WPF ValidationResult for it.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.MSValidation
{
    public delegate ValidationResult DialogControlValidationDelegate(FrameworkElement control);
}
