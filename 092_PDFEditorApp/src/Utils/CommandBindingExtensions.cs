using System;
using System.Windows;
using System.Windows.Input;

namespace MiraLor.Utils
{
    /// <summary>
    /// Command bindings added from code, as the editor's page-preview controls bind the page
    /// navigation commands to their dialog's view model.
    /// </summary>
    public static class CommandBindingExtensions
    {
        /// <summary>
        /// Binds the command on the element: it runs execute with the command's parameter while
        /// canExecute answers true; both the run and the query are marked handled.
        /// </summary>
        public static void AddHandledCommandBinding(this UIElement element, ICommand command, Action<object> execute, Func<bool> canExecute)
        {
            element.CommandBindings.Add(new CommandBinding(command,
                (sender, e) =>
                {
                    execute(e.Parameter);
                    e.Handled = true;
                },
                (sender, e) =>
                {
                    e.CanExecute = canExecute();
                    e.Handled = true;
                }));
        }
    }
}
