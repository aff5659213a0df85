using System.Windows.Controls;
using MiraLor;
using MiraLor.LockedFeatures;

namespace PowerPoint.Utils
{
    /// <summary>The ribbon items' premium check, on 104's locked-feature dialog.</summary>
    public static class OtherExtensions
    {
        /// <summary>
        /// Pressing a menu item of a locked feature, or Enter on it, shows the locked-feature dialog first (for a user whose
        /// plan locks it). The dialog takes the press's click away from the item (the key handler takes the key away
        /// where this returns true): the item's command runs here only when the user goes on from it; a feature that is
        /// open to the user leaves the item to act on its click or key.
        /// </summary>
        public static bool HandlePremiumRadMenuItem(object sender, string featureId)
        {
            LockedFeatureDialogResult result = EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded(featureId);
            if (result.IsDisplayed && result.Continue && sender is MenuItem item && item.Command?.CanExecute(item.CommandParameter) == true)
            {
                item.Command.Execute(item.CommandParameter);
            }
            return result.IsDisplayed;
        }
    }
}
