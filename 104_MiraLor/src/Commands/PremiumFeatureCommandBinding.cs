using System;
using System.Collections.Generic;
using System.Windows.Input;
using MiraLor.LockedFeatures;

namespace MiraLor.Commands;

/// <summary>
/// A command binding whose command belongs to a premium feature: when the user's plan locks the
/// feature, the locked-feature dialog is shown first, and the handler runs only if the user goes on
/// from it (as PremiumFeatureCommand does for a plain command). Declared in XAML (the PDF windows'
/// command bindings: Command, Executed and CanExecute set after it is made), its feature is the one
/// that CommandFeatures gives its command's name, as the program's locked-feature list names it.
/// </summary>
public class PremiumFeatureCommandBinding : CommandBinding
{
    private ExecutedRoutedEventHandler executed;

    public PremiumFeatureCommandBinding()
    {
        base.Executed += OnExecuted;
    }

    public PremiumFeatureCommandBinding(ICommand command, string featureId, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        : this()
    {
        Command = command;
        FeatureId = featureId;
        Executed += executed;
        if (canExecute != null)
            CanExecute += canExecute;
    }

    /// <summary>
    /// The locked features of the commands that windows bind in XAML, by command name; a program
    /// adds its own before its window is made.
    /// </summary>
    public static IDictionary<string, string> CommandFeatures { get; } = new Dictionary<string, string>();

    /// <summary>The feature's id; where none is set, the one CommandFeatures gives the command.</summary>
    public string FeatureId { get; set; }

    /// <summary>The handler that runs once the locked-feature check lets the command go on.</summary>
    public new event ExecutedRoutedEventHandler Executed
    {
        add { executed += value; }
        remove { executed -= value; }
    }

    private void OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        string featureId = FeatureId;
        if (featureId == null && !CommandFeatures.TryGetValue((Command as RoutedCommand)?.Name ?? string.Empty, out featureId))
            throw new InvalidOperationException($"No locked feature is named for the premium command '{(Command as RoutedCommand)?.Name}'.");

        LockedFeatureDialogResult result = EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded(featureId);
        if (!result.IsDisplayed || result.Continue)
            executed?.Invoke(sender, e);
    }
}
