/*
 * Returns the template part with the given name, cast to the requested type.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    public class FileMenuButton : Button
    {
        public T GetRequiredTemplateChild<T>(string childName) where T : DependencyObject
        {
            return (T)GetTemplateChild(childName);
        }
    }
}
