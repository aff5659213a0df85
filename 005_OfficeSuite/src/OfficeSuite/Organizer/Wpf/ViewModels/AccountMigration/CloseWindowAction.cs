/*
 * Closes the window the action is attached to; then, if an interaction request fired it, calls
 * that request's callback with null so the request completes.
 */
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.InteractionRequest;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration
{
    public class CloseWindowAction : TriggerAction<Window>
    {
        protected override void Invoke(object parameter)
        {
            AssociatedObject.Close();
            if (parameter is InteractionRequestedEventArgs<object> interactionRequestedEventArgs)
            {
                interactionRequestedEventArgs.Callback(null);
            }
        }
    }
}
