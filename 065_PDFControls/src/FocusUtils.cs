using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PDF.Controls;

public class FocusUtils
{
    /// <summary>
    /// Walks up the visual tree from the logically focused element of obj's focus scope; true when
    /// obj is that element or one of its ancestors.
    /// </summary>
    public static bool IsLogicalFocusWithin(DependencyObject obj)
    {
        for (var o = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(obj)) as DependencyObject; o != null; o = VisualTreeHelper.GetParent(o))
        {
            if (o == obj)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes child from panel while keeping focus from being lost when the child holds logical
    /// focus.
    /// </summary>
    public static void RemoveChild(Panel panel, UIElement child)
    {
        // Plain removal is enough when keyboard focus is already inside the panel or the child
        // holds no logical focus.
        if (panel.IsKeyboardFocusWithin || !IsLogicalFocusWithin(child))
        {
            panel.Children.Remove(child);
        }
        else
        {
            var focusedElement = Keyboard.FocusedElement;
            if (focusedElement is DependencyObject obj && FocusManager.GetFocusScope(obj) == FocusManager.GetFocusScope(panel))
            {
                panel.Children.Remove(child);
            }
            else
            {
                // Moves focus to the nearest focusable ancestor before removal, then hands it back
                // to the previous keyboard focus.
                for (UIElement element = panel; element != null; element = VisualTreeHelper.GetParent(element) as UIElement)
                {
                    if (element.Focusable)
                    {
                        element.Focus();
                        panel.Children.Remove(child);
                        break;
                    }
                }

                if (focusedElement != null)
                {
                    focusedElement.Focus();
                }
            }
        }
    }
}
