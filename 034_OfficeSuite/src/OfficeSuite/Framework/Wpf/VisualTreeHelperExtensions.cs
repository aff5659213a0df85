using System.Windows;
using System.Windows.Media;

namespace OfficeSuite.Framework.Wpf;

public static class VisualTreeHelperExtensions
{
    /// <summary>
    /// Returns the reference itself if it is a Visual, otherwise its nearest Visual ancestor.
    /// Returns null for a null reference or when no ancestor is a Visual.
    /// </summary>
    internal static Visual GetContainingVisual2D(DependencyObject reference)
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
}
