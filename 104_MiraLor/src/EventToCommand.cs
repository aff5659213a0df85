using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace MiraLor;

/// <summary>
/// Binds an element's event to a view model command: when the named event fires, the command runs
/// with an <see cref="EventToCommandArgs"/> holding the event's arguments and the command parameter.
/// Set EventName before Command.
/// </summary>
public static class EventToCommand
{
    public static readonly DependencyProperty EventNameProperty = DependencyProperty.RegisterAttached(
        "EventName", typeof(string), typeof(EventToCommand), new PropertyMetadata(null));

    public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
        "Command", typeof(ICommand), typeof(EventToCommand), new PropertyMetadata(null, OnCommandChanged));

    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached(
        "CommandParameter", typeof(object), typeof(EventToCommand), new PropertyMetadata(null));

    public static string GetEventName(DependencyObject element) => (string)element.GetValue(EventNameProperty);

    public static void SetEventName(DependencyObject element, string value) => element.SetValue(EventNameProperty, value);

    public static ICommand GetCommand(DependencyObject element) => (ICommand)element.GetValue(CommandProperty);

    public static void SetCommand(DependencyObject element, ICommand value) => element.SetValue(CommandProperty, value);

    public static object GetCommandParameter(DependencyObject element) => element.GetValue(CommandParameterProperty);

    public static void SetCommandParameter(DependencyObject element, object value) => element.SetValue(CommandParameterProperty, value);

    private static void OnCommandChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
    {
        // The handler is added once, when the first command is set; it reads the current command
        // each time the event fires.
        if (e.OldValue != null || e.NewValue == null)
        {
            return;
        }

        EventInfo eventInfo = element.GetType().GetEvent(GetEventName(element) ?? string.Empty)
            ?? throw new ArgumentException($"{element.GetType().Name} has no event named '{GetEventName(element)}'.");
        MethodInfo invoke = typeof(EventToCommand).GetMethod(nameof(Invoke), BindingFlags.NonPublic | BindingFlags.Static);
        Delegate handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, element, invoke);
        eventInfo.AddEventHandler(element, handler);
    }

    private static void Invoke(DependencyObject element, object sender, EventArgs eventArgs)
    {
        var args = new EventToCommandArgs(eventArgs, GetCommandParameter(element));
        ICommand command = GetCommand(element);
        if (command?.CanExecute(args) == true)
        {
            command.Execute(args);
        }
    }
}
