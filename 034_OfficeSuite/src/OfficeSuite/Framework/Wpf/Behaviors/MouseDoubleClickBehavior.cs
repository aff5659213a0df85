/*
 * Runs an ICommand when a Control is double-clicked, set up through the attached Command and
 * CommandParameter properties. Setting Command subscribes one static MouseDoubleClick handler, and
 * clearing it unsubscribes that handler. The handler reads both properties from the clicked
 * control at event time. Changing the parameter, or swapping one non-null command for another,
 * needs no resubscription.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Framework.Wpf.Behaviors;

public class MouseDoubleClickBehavior
{
    public static DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command",
        typeof(ICommand),
        typeof(MouseDoubleClickBehavior),
        new UIPropertyMetadata(Command_PropertyChanged));

    public static ICommand GetCommand(UIElement element)
    {
        return (ICommand)element.GetValue(CommandProperty);
    }

    public static void SetCommand(UIElement element, ICommand value)
    {
        element.SetValue(CommandProperty, value);
    }

    public static DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached(
        "CommandParameter",
        typeof(object),
        typeof(MouseDoubleClickBehavior),
        new UIPropertyMetadata(null));

    public static object GetCommandParameter(DependencyObject target)
    {
        return target.GetValue(CommandParameterProperty);
    }

    public static void SetCommandParameter(DependencyObject target, object value)
    {
        target.SetValue(CommandParameterProperty, value);
    }

    private static void Command_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Control control)
        {
            // Subscribes only on a null-to-non-null change and unsubscribes only on a
            // non-null-to-null change. Replacing one command with another therefore keeps a single
            // handler attached. Objects that are not a Control are ignored.
            if (e.NewValue != null && e.OldValue == null)
            {
                control.MouseDoubleClick += Control_MouseDoubleClick;
            }
            else if (e.NewValue == null && e.OldValue != null)
            {
                control.MouseDoubleClick -= Control_MouseDoubleClick;
            }
        }
    }

    /// <summary>
    /// Execute runs only when a command is set and its CanExecute returns true for the current
    /// parameter.
    /// </summary>
    private static void Control_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is Control control)
        {
            var command = GetCommand(control);
            if (command != null)
            {
                var commandParameter = GetCommandParameter(control);
                if (command.CanExecute(commandParameter))
                {
                    command.Execute(commandParameter);
                }
            }
        }
    }
}
