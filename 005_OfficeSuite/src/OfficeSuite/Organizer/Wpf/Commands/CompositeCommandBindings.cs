using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Commands;

/// <summary>
/// Registers a view's commands with a window's composite commands and remembers each registration
/// on the view, so that the view can list them and undo them all at once.
/// </summary>
public static class CompositeCommandBindings
{
    private static readonly DependencyProperty CommandBindingsProperty =
        DependencyProperty.RegisterAttached(
            "CommandBindings",
            typeof(List<CommandBinding>),
            typeof(CompositeCommandBindings),
            new PropertyMetadata(null));

    /// <summary>
    /// One registration: <see cref="Command"/> registered with <see cref="CompositeCommand"/>.
    /// </summary>
    public class CommandBinding
    {
        public CommandBinding(CompositeCommand compositeCommand, ICommand command)
        {
            CompositeCommand = compositeCommand;
            Command = command;
        }

        public CompositeCommand CompositeCommand { get; }

        public ICommand Command { get; }
    }

    /// <summary>
    /// Registers <paramref name="command"/> with <paramref name="compositeCommand"/> for
    /// <paramref name="element"/>. A missing composite or command registers nothing.
    /// </summary>
    public static void Bind(DependencyObject element, CompositeCommand compositeCommand, Func<ICommand> commandGetter, ICommand command)
    {
        command ??= commandGetter?.Invoke();
        if (compositeCommand == null || command == null)
        {
            return;
        }

        compositeCommand.RegisterCommand(command);
        GetOrCreateBindings(element).Add(new CommandBinding(compositeCommand, command));
    }

    public static void Bind(DependencyObject element, Func<CompositeCommand> compositeCommandGetter, Func<ICommand> commandGetter)
    {
        Bind(element, compositeCommandGetter?.Invoke(), commandGetter, null);
    }

    /// <summary>
    /// Unregisters every command that was bound for <paramref name="element"/>.
    /// </summary>
    public static void Clear(DependencyObject element)
    {
        if (element.GetValue(CommandBindingsProperty) is List<CommandBinding> bindings)
        {
            foreach (var binding in bindings)
            {
                binding.CompositeCommand.UnregisterCommand(binding.Command);
            }

            bindings.Clear();
        }
    }

    public static IEnumerable<CommandBinding> GetCommandBindings(this DependencyObject element)
    {
        return (element.GetValue(CommandBindingsProperty) as List<CommandBinding>)?.ToArray()
               ?? Array.Empty<CommandBinding>();
    }

    private static List<CommandBinding> GetOrCreateBindings(DependencyObject element)
    {
        if (element.GetValue(CommandBindingsProperty) is not List<CommandBinding> bindings)
        {
            bindings = new List<CommandBinding>();
            element.SetValue(CommandBindingsProperty, bindings);
        }

        return bindings;
    }
}
