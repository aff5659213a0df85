/*
 * Binds a dependency property of an element to a path on an explicit source object instead of the
 * DataContext.
 */
using System.Windows;
using System.Windows.Data;

namespace OfficeSuite.Framework.Wpf;

public static class FrameworkElementExtensions
{
    public static void CreateBinding(this FrameworkElement element, DependencyProperty target, object source, string path)
    {
        Binding bindingVisible = new Binding(path);
        bindingVisible.Source = source;
        element.SetBinding(target, bindingVisible);
    }
}
