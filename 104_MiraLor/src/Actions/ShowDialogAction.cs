/*
 * Opens a modal dialog when a XAML interaction request fires and hands the dialog's result back to
 * the requester. Invoke makes a TDialogWindow through CreateDialog, blocks on ShowDialog, reads
 * the value through GetResult and then calls the request's callback. Subclasses can override the
 * two hooks.
 */
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using QuareFen.Wpf.Windows;
using System;
using System.Windows;

namespace MiraLor.Actions
{
    public class ShowDialogAction<TDialogWindow, TResult> : TriggerAction<FrameworkElement>
        where TDialogWindow : DialogWindow2, new()
    {
        protected virtual TDialogWindow CreateDialog(InteractionRequestedEventArgs<TResult> args)
        {
            Window window = Window.GetWindow(AssociatedObject);
            TDialogWindow dialog = new TDialogWindow
            {
                DataContext = args.Context
            };

            dialog.TrySetOwner(window);

            return dialog;
        }

        protected virtual TResult GetResult(TDialogWindow dialog)
        {
            TResult result = default(TResult);

            try
            {
                // An unboxing or cast mismatch, such as an int result read as a long, returns
                // default(TResult) instead of throwing.
                result = (TResult)dialog.GetResult();
            }
            catch (InvalidCastException)
            {
            }

            return result;
        }

        /// <summary>
        /// Parameters of any other type are ignored, so no callback runs.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            if (parameter is InteractionRequestedEventArgs<TResult> args)
            {
                TDialogWindow dialog = CreateDialog(args);

                dialog.ShowDialog();

                TResult result = GetResult(dialog);

                args.Callback(result);
            }
        }
    }
}
