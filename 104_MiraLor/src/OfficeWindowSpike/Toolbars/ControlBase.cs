/*
 * Typed template-part lookup: a missing part comes back null, and a part of another type throws
 * InvalidCastException.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeWindowSpike.Toolbars
{
    public abstract class ControlBase : Control
    {
        public T GetRequiredTemplateChild<T>(string childName) where T : DependencyObject
        {
            return (T)GetTemplateChild(childName);
        }
    }
}
