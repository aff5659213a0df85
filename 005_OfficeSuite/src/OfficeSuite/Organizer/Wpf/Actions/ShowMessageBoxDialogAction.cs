/*
 * Shows a message-box style window for an interaction request and passes the user's answer to the
 * request callback. CreateDialog merges two sources: properties set on the action act as defaults,
 * and a Notification context overrides the title and text when its values are non-empty. Invoke
 * shows the window modally, then GetResult turns the raw result into the typed answer. The
 * subclasses reuse this flow, extending CreateDialog to set a checkbox label or radio choices.
 */
using System.Windows;
using QuareFen.Wpf;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using Microsoft.Xaml.Behaviors;
using MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton;
using MessageBoxImage = QuareFen.Wpf.Dialogs.MessageBoxImage;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;

namespace OfficeSuite.Organizer.Wpf.Actions;

public abstract class ShowMessageBoxDialogAction<TMessageBoxDialog, TResult> : TriggerAction<FrameworkElement>
    where TMessageBoxDialog : Window, IMessageBoxDialog, new()
{
    public string Text { get; set; }

    public string Title { get; set; }

    /// <summary>
    /// Null leaves the dialog's own button and image settings in place; CreateDialog copies only
    /// values that are set.
    /// </summary>
    public MessageBoxButton? MessageBoxButton { get; set; }

    public MessageBoxImage? MessageBoxImage { get; set; }

    public DataTemplate ButtonsTemplate
    {
        get { return (DataTemplate)GetValue(ButtonsTemplateProperty); }
        set { SetValue(ButtonsTemplateProperty, value); }
    }

    /// <summary>
    /// Unlike the plain properties above, this is registered as a dependency property, so it can
    /// take a binding or resource in XAML. A null value leaves the dialog's own template untouched.
    /// </summary>
    public static readonly DependencyProperty ButtonsTemplateProperty =
        DependencyProperty.Register("ButtonsTemplate", typeof(DataTemplate), typeof(ShowMessageBoxDialogAction<TMessageBoxDialog, TResult>), new PropertyMetadata(null));

    protected virtual TMessageBoxDialog CreateDialog(InteractionRequestedEventArgs<TResult> args)
    {
        var parentWindow = Window.GetWindow(this.AssociatedObject);
        var title = Title;
        var content = Text;

        // A non-empty notification title or content wins over Title and Text. For example, a
        // notification with Title "Delete?" and empty Content gives that title with the action's
        // Text.
        if (args.Context is Notification notification)
        {
            if (!string.IsNullOrEmpty(notification.Title))
            {
                title = notification.Title;
            }

            if (!string.IsNullOrEmpty(notification.Content))
            {
                content = notification.Content;
            }
        }

        var dialog = new TMessageBoxDialog();
        dialog.TrySetOwner(parentWindow);
        
        // When neither source gave a value, these null checks keep whatever the dialog sets
        // itself.
        if (title != null)
        {
            dialog.Title = title;
        }

        if (content != null)
        {
            dialog.Text = content;
        }

        if (MessageBoxButton.HasValue)
        {
            dialog.MessageBoxButton = MessageBoxButton.Value;
        }

        if (MessageBoxImage.HasValue)
        {
            dialog.MessageBoxImage = MessageBoxImage.Value;
        }

        if (ButtonsTemplate != null)
        {
            dialog.ButtonsTemplate = ButtonsTemplate;
        }

        return dialog;
    }

    protected virtual TResult GetResult(TMessageBoxDialog dialog)
    {
        TResult result = default;

        object messageBoxResult = dialog.GetResult();
        // MessageBoxResult.None, or a result of another type, falls back to default; for the enums
        // whose first member is Cancel, that default is Cancel.
        if (messageBoxResult is not MessageBoxResult.None && messageBoxResult is TResult typedResult)
        {
            result = typedResult;
        }

        return result;
    }

    protected override void Invoke(object parameter)
    {
        // Parameters that are not requests for TResult are ignored. The callback runs only after
        // ShowDialog returns, once the window has closed.
        if (parameter is InteractionRequestedEventArgs<TResult> args)
        {
            var parentWindow = Window.GetWindow(this.AssociatedObject);
            var dialog = this.CreateDialog(args);
            dialog.TrySetOwner(parentWindow);
            dialog.ShowDialog();

            var result = GetResult(dialog);
            args.Callback(result);
        }
    }
}

public class ShowSimpleMessageBoxDialogAction : ShowMessageBoxDialogAction<MessageBoxDialog2, MessageBoxResult>
{
}

public class ShowCheckBoxMessageBoxDialogAction : ShowMessageBoxDialogAction<CheckBoxMessageBoxDialog2Window, CheckboxMessageBoxDialogResult>
{
    public string CheckBoxText { get; set; }

    protected override CheckBoxMessageBoxDialog2Window CreateDialog(InteractionRequestedEventArgs<CheckboxMessageBoxDialogResult> args)
    {
        var dialog = base.CreateDialog(args);

        if (CheckBoxText != null)
        {
            dialog.CheckBoxText = CheckBoxText;
        }

        return dialog;
    }
}

public class ShowRadioButtonMessageBoxDialogAction : ShowMessageBoxDialogAction<RadioButtonMessageBoxDialog2Window, RadioButtonMessageBoxDialogResult>
{
    public string[] RadioButtonsText { get; set; }

    public int InitiallySelectedIndex { get; set; }

    protected override RadioButtonMessageBoxDialog2Window CreateDialog(InteractionRequestedEventArgs<RadioButtonMessageBoxDialogResult> args)
    {
        var dialog = base.CreateDialog(args);

        if (RadioButtonsText != null)
        {
            dialog.RadioButtonsText = RadioButtonsText;
        }

        // Always copied to the dialog, even when InitiallySelectedIndex is left at 0.
        dialog.SelectedIndex = InitiallySelectedIndex;

        return dialog;
    }
}
