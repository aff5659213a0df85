using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

/// <summary>
/// Visual tree look-ups that the suite calls on any element. It stands in the global namespace
/// because its callers, in every root namespace, import none for it.
/// </summary>
public static partial class DependencyObjectExtensions
{
    /// <summary>
    /// The first descendant of type T, depth first, whose Name is childName; a null childName
    /// takes the first T. The element itself is not checked.
    /// </summary>
    public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
    {
        int count = parent is Visual || parent is Visual3D ? VisualTreeHelper.GetChildrenCount(parent) : 0;
        for (int i = 0; i < count; i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(parent, i);
            if (child is T found && (childName == null || (child as FrameworkElement)?.Name == childName))
            {
                return found;
            }

            T descendant = child.FindChild<T>(childName);
            if (descendant != null)
            {
                return descendant;
            }
        }

        return null;
    }

    /// <summary>The first descendant of type T, depth first.</summary>
    public static T FindChildByType<T>(this DependencyObject parent) where T : DependencyObject => parent.FindChild<T>(null);

    /// <summary>The first descendant of type T, depth first, whose Name is childName.</summary>
    public static T FindChildByName<T>(this DependencyObject parent, string childName) where T : DependencyObject => parent.FindChild<T>(childName);

    /// <summary>The first ScrollViewer among the element's descendants (its template's), depth first.</summary>
    public static System.Windows.Controls.ScrollViewer GetScrollViewer(this DependencyObject element) => element.FindChildByType<System.Windows.Controls.ScrollViewer>();

    /// <summary>
    /// The nearest ancestor of type T whose Name is parentName, walking visual parents and, where
    /// there is none (as at a popup's content), logical ones.
    /// </summary>
    public static T FindParent<T>(this DependencyObject child, string parentName) where T : DependencyObject
    {
        for (DependencyObject parent = GetParentObject(child); parent != null; parent = GetParentObject(parent))
        {
            if (parent is T found && (parent as FrameworkElement)?.Name == parentName)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// The nearest T among the element (unless includingSelf is false) and its ancestors.
    /// </summary>
    public static T FindParent<T>(this DependencyObject child, bool includingSelf = true) where T : DependencyObject
    {
        for (DependencyObject current = includingSelf ? child : GetParentObject(child); current != null; current = GetParentObject(current))
        {
            if (current is T found)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// The nearest element of the given type (or one derived from it) among the element and its
    /// ancestors, for types that are not public, such as a popup's root.
    /// </summary>
    public static DependencyObject FindParent(this DependencyObject child, System.Type parentType)
    {
        for (DependencyObject current = child; current != null; current = GetParentObject(current))
        {
            if (parentType.IsInstanceOfType(current))
            {
                return current;
            }
        }

        return null;
    }

    private static DependencyObject GetParentObject(DependencyObject child)
    {
        DependencyObject parent = child is Visual || child is Visual3D ? VisualTreeHelper.GetParent(child) : null;
        return parent ?? LogicalTreeHelper.GetParent(child);
    }
}
