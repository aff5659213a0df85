/*
 * Shows a modal dialog for an interaction request: the request context becomes the window's
 * DataContext and the window hosting the trigger becomes its owner. After it closes, its result is
 * cast to the expected type and handed to the request callback.
 */
using System;
using System.Windows;
using QuareFen.Wpf;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using Microsoft.Xaml.Behaviors;

namespace OfficeSuite.Organizer.Wpf.Actions;

public class ShowDialogAction<TDialogWindow, TResult> : TriggerAction<FrameworkElement> where TDialogWindow : DialogWindow2, new()
{
    protected virtual TDialogWindow CreateDialog(InteractionRequestedEventArgs<TResult> args)
    {
        var parentWindow = Window.GetWindow(this.AssociatedObject);

        var dialog = new TDialogWindow();
        dialog.DataContext = args.Context;
        dialog.TrySetOwner(parentWindow);
        return dialog;
    }

    protected virtual TResult GetResult(TDialogWindow dialog)
    {
        TResult result = default;

        try
        {
            // A result of another type is swallowed here, so the callback gets default instead,
            // e.g. null when TResult is a reference type.
            result = (TResult)dialog.GetResult();
        }
        catch (InvalidCastException)
        {
        }

        return result;
    }

    protected override void Invoke(object parameter)
    {
        if (parameter is InteractionRequestedEventArgs<TResult> args)
        {
            var dialog = this.CreateDialog(args);
            dialog.ShowDialog();

            var result = GetResult(dialog);
            args.Callback(result);
        }
    }
}
