/*
 * Attaches to a WPF Button and turns each click into a delete. Holding Shift alone sends the click
 * to PermanentDeleteCommand, and any other modifier state sends it to DeleteCommand; either way
 * CommandParameter is passed. A Prism DelegateCommand built in the constructor wraps this choice,
 * so the check and the run each pick the target command from the keyboard state at that moment.
 * The Click handler is hooked in OnAttached and unhooked in OnDetaching.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Mail.Wpf.Behaviors;

public class MailMessageDeleteBehavior : Behavior<Button>
{
    public static DependencyProperty DeleteCommandProperty =
      DependencyProperty.RegisterAttached("DeleteCommand", typeof(ICommand),
      typeof(MailMessageDeleteBehavior));

    public static DependencyProperty PermanentDeleteCommandProperty =
      DependencyProperty.RegisterAttached("PermanentDeleteCommand", typeof(ICommand),
      typeof(MailMessageDeleteBehavior));

    public static DependencyProperty CommandParameterProperty =
      DependencyProperty.RegisterAttached("CommandParameter",
      typeof(object), typeof(MailMessageDeleteBehavior), new UIPropertyMetadata(null));

    /// <summary>
    /// Private and invoked only from the Click handler; it is not bound as the button's Command.
    /// </summary>
    private Prism.Commands.DelegateCommand CombinedDeleteCommand;

    public MailMessageDeleteBehavior()
    {
        CombinedDeleteCommand = new Prism.Commands.DelegateCommand(DeleteCommandExecuted, DeleteCommandCanExecute);
    }

    public ICommand DeleteCommand
    {
        get => (ICommand)GetValue(DeleteCommandProperty);
        set => SetValue(DeleteCommandProperty, value);
    }

    public ICommand PermanentDeleteCommand
    {
        get => (ICommand)GetValue(PermanentDeleteCommandProperty);
        set => SetValue(PermanentDeleteCommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    private ICommand GetDeleteCommandInternal()
    {
        ICommand deleteCommand;

        // This is an equality check, not a flag test, so Shift combined with Ctrl or Alt fails it
        // and falls back to the ordinary delete command.
        if (Keyboard.Modifiers == ModifierKeys.Shift)
        {
            deleteCommand = PermanentDeleteCommand;
        }
        else
        {
            deleteCommand = DeleteCommand;
        }

        return deleteCommand;
    }

    private void DeleteCommandExecuted()
    {
        ICommand deleteCommand = GetDeleteCommandInternal();

        if (deleteCommand is not null)
        {
            object commandParameter = CommandParameter;

            deleteCommand.Execute(commandParameter);
        }
    }

    private bool DeleteCommandCanExecute()
    {
        // Stays false when the chosen command is unset, so the click does nothing instead of
        // throwing.
        bool canExecute = false;

        ICommand deleteCommand = GetDeleteCommandInternal();

        if (deleteCommand is not null)
        {
            object commandParameter = CommandParameter;

            canExecute = deleteCommand.CanExecute(commandParameter);
        }

        return canExecute;
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.Click += AssociatedObject_Click;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.Click -= AssociatedObject_Click;

        base.OnDetaching();
    }

    private void AssociatedObject_Click(object sender, RoutedEventArgs e)
    {
        // CanExecute and Execute each call GetDeleteCommandInternal, so both see the modifier keys
        // held at click time.
        if (CombinedDeleteCommand.CanExecute())
        {
            CombinedDeleteCommand.Execute();
        }
    }
}
