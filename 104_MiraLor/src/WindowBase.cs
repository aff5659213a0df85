using System;
using System.Windows;
using QuareFen.Wpf.Windows;

namespace MiraLor
{
    /// <summary>
    /// The base of the suite's document windows and dialogs: its template's parts by name, the
    /// header bar that drags the window (PART_HeaderBar), and the drag-and-drop handlers that a
    /// window adds once its handle exists.
    /// </summary>
    public class WindowBase : OfficeSuiteWindow
    {
        protected FrameworkElement HeaderBar => GetTemplateChild("PART_HeaderBar") as FrameworkElement;

        /// <summary>Null when the template has no part of that name; a part of another type throws.</summary>
        public T GetRequiredTemplateChild<T>(string childName) where T : DependencyObject
        {
            return (T)GetTemplateChild(childName);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            AddDragDropHandlers();
        }

        /// <summary>A window that takes dropped files adds its handlers here; a plain window takes none.</summary>
        protected virtual void AddDragDropHandlers()
        {
        }
    }
}
