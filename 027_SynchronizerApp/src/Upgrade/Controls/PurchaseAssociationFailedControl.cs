/*
 * Control with no code-behind markup that exposes a user string and a support command as
 * dependency properties for its template and bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SynchronizerApp.Upgrade.Controls;

public class PurchaseAssociationFailedControl : Control
{
    /// <summary>
    /// Registered without metadata, so both properties default to null until they are set or bound.
    /// </summary>
    public static readonly DependencyProperty UserProperty =
        DependencyProperty.Register(nameof(User), typeof(string), typeof(PurchaseAssociationFailedControl));

    public static readonly DependencyProperty ContactSupportCommandProperty =
        DependencyProperty.Register(nameof(ContactSupportCommand), typeof(ICommand), typeof(PurchaseAssociationFailedControl));

    public string User
    {
        get => (string)GetValue(UserProperty);
        set => SetValue(UserProperty, value);
    }

    public ICommand ContactSupportCommand
    {
        get => (ICommand)GetValue(ContactSupportCommandProperty);
        set => SetValue(ContactSupportCommandProperty, value);
    }
}
