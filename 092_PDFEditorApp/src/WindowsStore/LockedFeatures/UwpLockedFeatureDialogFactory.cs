/*
 * Factory behind ILockedFeatureDialogFactory that returns a new Store-edition locked-feature
 * dialog, built for the given feature, on each call.
 */
using MiraLor;
using MiraLor.LockedFeatures;
using MiraLor.Utils.Analytics;

namespace PDFEditorApp.WindowsStore.LockedFeatures
{
    public class UwpLockedFeatureDialogFactory : ILockedFeatureDialogFactory
    {
        public TileWindow Create(LockedFeatureViewModel lockedFeature, TriggeredBySource triggeredBy = TriggeredBySource.ContextMenu)
        {
            return new UwpLockedFeatureDialog(lockedFeature);
        }
    }
}
