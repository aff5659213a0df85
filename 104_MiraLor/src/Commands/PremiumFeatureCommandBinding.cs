using System.Windows.Input;
using CommonServiceLocator;
using MiraLor.LockedFeatures;

namespace MiraLor.Commands;

/// <summary>
/// A command binding whose command belongs to a premium feature: when the user's plan locks the
/// feature, the locked-feature dialog is shown first, and the handler runs only if the user goes on
/// from it (as PremiumFeatureCommand does for a plain command).
/// </summary>
public class PremiumFeatureCommandBinding : CommandBinding
{
    public PremiumFeatureCommandBinding(ICommand command, string featureId, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        : base(command, (sender, e) =>
        {
            LockedFeatureDialogResult result = ServiceLocator.Current.GetInstance<ILockedFeatureDialogService>()
                .ShowLockedFeatureDialogIfNeeded(featureId);
            if (!result.IsDisplayed || result.Continue)
                executed(sender, e);
        }, canExecute)
    {
    }
}
