using System.Windows;

namespace QuareFen.Wpf.Controls.SideBars
{
    /// <summary>
    /// Holds an attached AutomationId for side-bar tabs, settable from XAML. The default is null,
    /// so GetAutomationId returns null for any element where it was never set.
    /// </summary>
    public static class SideBarTab
    {
        public static readonly DependencyProperty AutomationIdProperty =
            DependencyProperty.RegisterAttached("AutomationId", typeof(string), typeof(SideBarTab), new PropertyMetadata(null));


        /// <summary>
        /// Gets the AutomationId of the specified object.
        /// </summary>
        /// <param name="element">The element</param>
        /// <returns>The name of the object.</returns>
        public static string GetAutomationId(DependencyObject element)
        {
            return (string)element.GetValue(AutomationIdProperty);
        }


        /// <summary>
        /// Sets the AutomationId for a specific object.
        /// </summary>
        /// <param name="element">The element that the name will be set to.</param>
        /// <param name="value">The value of the AutomationId</param>
        public static void SetAutomationId(DependencyObject element, string value)
        {
            element.SetValue(AutomationIdProperty, value);
        }

    }
}
