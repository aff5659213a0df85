using System.Windows;
using System.Windows.Media;

namespace OfficeSuite.Framework.Wpf;

public static class VisualTreeHelperExtensions
{
    /// <summary>
    /// Returns the reference itself if it is a Visual, otherwise its nearest Visual ancestor.
    /// Returns null for a null reference or when no ancestor is a Visual.
    /// </summary>
    internal static Visual GetContainingVisual2D(this DependencyObject reference)
    {
        Visual visual = null;
        while (reference != null)
        {
            visual = reference as Visual;
            if (visual != null)
            {
                break;
            }

            reference = VisualTreeHelper.GetParent(reference);
        }

        return visual;
    }

    /// <summary>
    /// The topmost Visual above the element (the element itself when it has no visual parent);
    /// null for a null element.
    /// </summary>
    internal static Visual GetVisualRoot(this DependencyObject reference)
    {
        Visual root = null;
        for (DependencyObject current = reference; current != null; current = VisualTreeHelper.GetParent(current))
        {
            if (current is Visual visual)
            {
                root = visual;
            }
        }

        return root;
    }
}
