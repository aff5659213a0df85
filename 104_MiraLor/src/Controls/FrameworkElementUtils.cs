/*
 * Captures an element's DataContext value and its DataContext binding, then puts them back in two
 * separate steps. One step restores only the plain value; the other re-applies the saved binding,
 * or clears the local value when there was none.
 */
using System.Windows;

namespace MiraLor.Controls
{
    public static class FrameworkElementUtils
    {
        public struct SavedDataContext
        {
            public object DataContext;
            public System.Windows.Data.BindingExpression DataContextBinding;
        }

        public static SavedDataContext SaveDataContext(this FrameworkElement element)
        {
            SavedDataContext savedDataContext = new SavedDataContext();
            savedDataContext.DataContext = element.DataContext;
            // This is null when DataContext was not set through a binding, and that null later
            // selects the ClearValue branch.
            savedDataContext.DataContextBinding = element.GetBindingExpression(FrameworkElement.DataContextProperty);
            return savedDataContext;
        }

        public static void RestoreDataContextForElement(this FrameworkElement element, SavedDataContext savedContext)
        {
            element.DataContext = savedContext.DataContext;
        }

        public static void RestoreDataContextBindingForElement(this FrameworkElement element, SavedDataContext savedContext)
        {
            if (savedContext.DataContextBinding != null)
            {
                // A new binding expression is built from the saved expression's Binding
                // definition.
                element.SetBinding(FrameworkElement.DataContextProperty, savedContext.DataContextBinding.ParentBinding);
            }
            else
            {
                // Clearing the local value lets DataContext inherit from the parent element again.
                element.ClearValue(FrameworkElement.DataContextProperty);
            }
        }
    }
}
