using System.Windows;
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.InteractionRequest;

namespace OfficeSuite.Framework.Wpf.DialogActions;

/// <summary>
/// Base of the dialog actions: hands the request's context to InvokeInternal and answers the
/// request's callback with what the dialog gives back.
/// </summary>
public abstract class DialogAction<TNotification, TResult> : TriggerAction<FrameworkElement>
{
    protected abstract TResult InvokeInternal(TNotification notification);

    protected override void Invoke(object parameter)
    {
        if (parameter is InteractionRequestedEventArgs<TResult> args)
        {
            args.Callback(InvokeInternal((TNotification)args.Context));
        }
    }
}
