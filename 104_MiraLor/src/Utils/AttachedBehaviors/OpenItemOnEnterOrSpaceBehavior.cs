/*
 * Runs a command for the selected item when Enter or Space is pressed in a ListBox. Setting the
 * attached Command subscribes a preview key handler. The handler reads the command back from the
 * list box and passes SelectedItem as the parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace MiraLor.Utils.AttachedBehaviors;

[CreateModuleInterface]
public static class OpenItemOnEnterOrSpaceBehavior
{
    public static ICommand GetCommand(DependencyObject obj)
    {
        return (ICommand)obj.GetValue(CommandProperty);
    }

    public static void SetCommand(DependencyObject obj, ICommand value)
    {
        obj.SetValue(CommandProperty, value);
    }

    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(OpenItemOnEnterOrSpaceBehavior), 
            new PropertyMetadata(null, OnCommandChanged));

    /// <summary>
    /// Removing before adding keeps a single subscription when one command replaces another. A null
    /// command leaves the list unsubscribed.
    /// </summary>
    private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ListBox item)
        {
            item.PreviewKeyDown -= ListBox_PreviewKeyDown;
            if (e.NewValue != null)
            {
                item.PreviewKeyDown += ListBox_PreviewKeyDown;
            }
        }
    }

    private static void ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // The key must come from the list itself or from one of its items. Keys pressed in a
        // control inside an item template, such as a text box, are not caught and keep their
        // normal effect.
        if ((e.Key is Key.Enter or Key.Space) &&
            sender is ListBox listBox &&
            (e.OriginalSource is ListBoxItem || e.OriginalSource is ListBox))
        {
            var command = GetCommand(listBox);
            var param = listBox.SelectedItem;
            if (command != null && command.CanExecute(param))
            {
                command.Execute(param);
                // The key is marked handled only when the command ran, so a command that cannot
                // execute lets the key keep its normal effect.
                e.Handled = true;
            }
        }
    }
}
