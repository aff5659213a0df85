/*
 * Puts a sign-in-to-edit check in front of editing actions through three routes: GatedCommand
 * wraps an ICommand, GatedCommandBinding subclasses a routed CommandBinding, and
 * TextEditGateBehavior hooks PreviewKeyDown for typed keys. Each route first asks whether editing
 * is enabled, which disables or blocks the action. It then runs a gate call at execution time that
 * can still refuse it. EditCommand takes both answers from its injected mode and service, while
 * the bindings and the key behavior go through the static BeginEditGate facade over
 * SignInToEditGate, to which EditCommandFactory passes the same mode and service when it is
 * constructed.
 */
using System.Windows;
using System.Windows.Input;
using MiraLor.SignInToEdit;

namespace MiraLor.Commands;

public static class BeginEditGate
{
    public static bool IsEditingRestricted => SignInToEditGate.IsEditingRestricted;

    // Public API facades share the same gate state as translated command wrappers.
    public static bool IsEditingEnabled => SignInToEditGate.IsEditingEnabled;
    /// <summary>
    /// Text edits use a separate gate call from other edits: TextEditCommandBinding and
    /// TextEditGateBehavior call the text one, EditCommandBinding the general one.
    /// </summary>
    public static bool TryPassEditGate() => SignInToEditGate.TryPassEditGate();
    public static bool TryPassTextEditGate() => SignInToEditGate.TryPassTextEditGate();
}

// Wraps a command that was already translated to a normal command for the current app mode.
public class EditCommand(ICommand command, AppMode.IApplicationMode applicationMode, ISignInToEditInteractionService signInToEditInteractionService) : GatedCommand(command)
{
    /// <summary>
    /// Enablement comes from the injected mode, not the static gate, so this wrapper follows
    /// whichever mode instance it was built with.
    /// </summary>
    protected override bool IsCommandEnabled => applicationMode.ViewMode.IsEditingEnabled;
    /// <summary>
    /// The parameter is not passed to the service; a false result makes GatedCommand.Execute skip
    /// the inner command.
    /// </summary>
    protected override bool TryPassGate(object? parameter) => signInToEditInteractionService.OnEditCommand();
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public sealed class EditCommandAttribute : Attribute
{
    public string? Name { get; set; }
    public string? CanExecute { get; set; }
    public string? Factory { get; set; }
    public bool Virtual { get; set; }
    public Type? CommandType { get; set; }
}

// Wraps a single command binding route, such as a window key binding or control command binding.
public class EditCommandBinding : GatedCommandBinding
{
    public EditCommandBinding() { }

    public EditCommandBinding(ICommand command, ExecutedRoutedEventHandler? executed = null, CanExecuteRoutedEventHandler? canExecute = null) : base(command, executed, canExecute) { }

    /// <summary>
    /// Both checks read the static gate, so this binding needs nothing beyond the command and also
    /// works through the parameterless constructor.
    /// </summary>
    protected override bool IsCommandEnabled => BeginEditGate.IsEditingEnabled;
    protected override bool IsExecutionAllowed(ExecutedRoutedEventArgs e) => BeginEditGate.TryPassEditGate();
}

public class EditCommandFactory : IEditCommandFactory
{
    private readonly AppMode.IApplicationMode applicationMode;
    private readonly ISignInToEditInteractionService signInToEditInteractionService;

    public EditCommandFactory(AppMode.IApplicationMode applicationMode, ISignInToEditInteractionService signInToEditInteractionService)
    {
        this.applicationMode = applicationMode;
        this.signInToEditInteractionService = signInToEditInteractionService;
        // Besides keeping the pair for the commands it creates, the factory passes it to the
        // static gate that BeginEditGate forwards to, so commands and bindings are fed from the
        // same mode and service.
        SignInToEditGate.Use(applicationMode, signInToEditInteractionService);
    }

    public ICommand Create(ICommand command)
    {
        return new EditCommand(command, applicationMode, signInToEditInteractionService);
    }
}

public abstract class GatedCommand(ICommand command) : ICommand
{
    protected readonly ICommand command = command ?? throw new ArgumentNullException(nameof(command));

    /// <summary>
    /// Subscribers hear both the inner command's changes and WPF's RequerySuggested, so a change in
    /// edit enablement, which the inner command does not report, still makes bound controls call
    /// CanExecute again.
    /// </summary>
    public event EventHandler? CanExecuteChanged
    {
        add
        {
            command.CanExecuteChanged += value;
            CommandManager.RequerySuggested += value;
        }

        remove
        {
            command.CanExecuteChanged -= value;
            CommandManager.RequerySuggested -= value;
        }
    }

    /// <summary>
    /// Disabled mode short-circuits, so the inner CanExecute is not consulted: with editing off the
    /// result is false even if the inner command would return true.
    /// </summary>
    public bool CanExecute(object? parameter) => IsCommandEnabled && command.CanExecute(parameter);
    public void Execute(object? parameter)
    {
        // The gate runs on each Execute, after CanExecute passed; a false result drops the call
        // silently, with no exception.
        if (TryPassGate(parameter))
            command.Execute(parameter);
    }

    protected abstract bool TryPassGate(object? parameter);
    protected virtual bool IsCommandEnabled => true;
}

// Base binding that combines mode enablement with the sign-in-to-edit gate.
public abstract class GatedCommandBinding : CommandBinding
{
    protected GatedCommandBinding() => Initialize();
    protected GatedCommandBinding(ICommand command, ExecutedRoutedEventHandler? executed, CanExecuteRoutedEventHandler? canExecute) : base(command, executed, canExecute)
    {
        // The base constructor also registered this handler on base.Executed, but the preview
        // handler below marks the event handled before the bubbling phase, so the handler runs
        // once.
        Executed = executed;
        Initialize();
    }

    /// <summary>
    /// Hides CommandBinding.Executed so handlers added through this type run only from the preview
    /// handler, after the gate.
    /// </summary>
    public new event ExecutedRoutedEventHandler? Executed;

    private void Initialize()
    {
        // A no-op handler gives the base binding an Executed handler even when the real ones sit
        // on the new event; the bubbling phase reaches it only when the gate passed and the new
        // event has no handlers.
        base.Executed += static (_, e) => { };

        // Runs before any CanExecute handler; with editing disabled it reports false and marks the
        // event handled, so the supplied CanExecute handlers never run.
        PreviewCanExecute += (_, e) =>
        {
            if (!IsCommandEnabled)
            {
                e.CanExecute = false;
                e.Handled = true;
            }
        };

        // All execution happens in the preview phase: a refused gate marks the event handled so
        // nothing executes, and a passed gate with handlers runs them here; a passed gate without
        // handlers lets the event continue.
        PreviewExecuted += (sender, e) =>
        {
            // Keep the original command executing when the shared sign-in gate passes.
            if (IsExecutionAllowed(e))
            {
                if (Executed != null)
                {
                    e.Handled = true;
                    Executed(sender, e);
                }
            }
            else
                e.Handled = true;
        };
    }

    protected abstract bool IsExecutionAllowed(ExecutedRoutedEventArgs e);
    protected virtual bool IsCommandEnabled => true;
}

public sealed class PassThroughEditCommandFactory : IEditCommandFactory
{
    private PassThroughEditCommandFactory() { }

    /// <summary>
    /// Returns the command itself, so CanExecute and Execute reach it with no enablement check or
    /// gate.
    /// </summary>
    public ICommand Create(ICommand command) => command;

    public static readonly PassThroughEditCommandFactory Instance = new();
}

public class TextEditCommandBinding : GatedCommandBinding
{
    public TextEditCommandBinding() { }
    public TextEditCommandBinding(ICommand command, ExecutedRoutedEventHandler? executed = null, CanExecuteRoutedEventHandler? canExecute = null) : base(command, executed, canExecute) { }

    protected override bool IsCommandEnabled => BeginEditGate.IsEditingEnabled;
    /// <summary>
    /// Uses the text gate instead of the general one, so bound text edits go through the same check
    /// as keys typed under TextEditGateBehavior.
    /// </summary>
    protected override bool IsExecutionAllowed(ExecutedRoutedEventArgs e) => BeginEditGate.TryPassTextEditGate();
}

// Doesn't represent an EditCommand - it can be used as code behind for UserControls to handle KeyDown events
// Runs sign-in-to-edit gate for text-input keys (letters, digits, editing keys) even when IsEditingEnabled is true
// Gate is not needed for up, down, left, right, escape, single modifier key etc.
public static class TextEditGateBehavior
{
    /// <summary>
    /// Attached flag, false by default; turning it on subscribes the element's PreviewKeyDown and
    /// turning it off removes the handler.
    /// </summary>
    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool),
            typeof(TextEditGateBehavior),
            new PropertyMetadata(false, OnIsEnabledChanged));

    public static void SetIsEnabled(DependencyObject element, bool value) => element.SetValue(IsEnabledProperty, value);
    public static bool GetIsEnabled(DependencyObject element) => (bool)element.GetValue(IsEnabledProperty);

    private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (!(d is UIElement element))
            return;

        // The callback fires only when the value actually changes, so setting true twice does not
        // subscribe twice.
        if ((bool)e.NewValue)
            element.PreviewKeyDown += OnPreviewKeyDown;
        else
            element.PreviewKeyDown -= OnPreviewKeyDown;
    }

    private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Modifier chords (Ctrl+C, Alt+X...) are not text editing: let app-level commands handle them.
        const ModifierKeys systemKeys = ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Windows;
        // Shift is not in the mask, so Shift+A still counts as typing and reaches the gate, while
        // Ctrl+V returns here.
        if ((Keyboard.Modifiers & systemKeys) != 0)
            return;

        // Invoke the sign-in-to-edit gate only for text-producing keys.
        if (!IsTextEditKey(e.Key))
            return;

        // Marking the key handled in the preview phase stops it before the control's own key
        // handling, so nothing is typed when the gate refuses.
        if (!BeginEditGate.TryPassTextEditGate())
            e.Handled = true;
    }

    private static bool IsTextEditKey(Key key)
    {
        // NumPad0 through Divide covers the numpad digits and the numpad operator keys, Decimal
        // included; Enter, Tab, Back and Delete count as edits, while arrows and Escape do not.
        return key is >= Key.A and <= Key.Z
            or >= Key.D0 and <= Key.D9
            or >= Key.NumPad0 and <= Key.Divide
            or Key.Back
            or Key.Delete
            or Key.Enter
            or Key.Tab
            or Key.Space;
    }
}
