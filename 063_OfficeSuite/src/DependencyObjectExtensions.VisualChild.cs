using System.Windows;

public static partial class DependencyObjectExtensions
{
    /// <summary>
    /// The first element of type T below the parent in its visual tree; null when there is none.
    /// </summary>
    public static T GetVisualChild<T>(this DependencyObject parent) where T : DependencyObject => parent.FindChildByType<T>();
}
