using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace OfficeSuite.Framework.Wpf.Behaviors;

/// <summary>
/// Attaching this behavior to an element marks its
/// <see cref="UIElement.LostMouseCapture"/> event as handled.
/// </summary>
public class MouseIgnoreCaptureBehavior : Behavior<UIElement>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        // Every LostMouseCapture that reaches this element is marked handled, so handlers later in
        // the route do not see it. The lambda is never removed.
        AssociatedObject.LostMouseCapture += (_, e) => e.Handled = true;
    }
}
