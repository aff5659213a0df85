using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

/// <summary>
/// The ancestor look-up that the suite calls on any element. It stands in the global namespace
/// because its callers, in every root namespace, import none for it.
/// </summary>
public static partial class DependencyObjectExtensions
{
    /// <summary>
    /// The nearest T among the element (unless includingSelf is false) and its ancestors, walking
    /// visual parents and, where there is none (as at a popup's content), logical ones.
    /// </summary>
    public static T FindParent<T>(this DependencyObject child, bool includingSelf = true) where T : DependencyObject
    {
        for (DependencyObject current = includingSelf ? child : ParentOf(child); current != null; current = ParentOf(current))
        {
            if (current is T found)
            {
                return found;
            }
        }

        return null;
    }

    private static DependencyObject ParentOf(DependencyObject child)
    {
        DependencyObject parent = child is Visual || child is Visual3D ? VisualTreeHelper.GetParent(child) : null;
        return parent ?? LogicalTreeHelper.GetParent(child);
    }
}
