/*
 * Code-behind for the locked-feature dialog. After loading the layout, it sets a new prompt view
 * model as DataContext, resolving analytics and trial availability from the global service
 * locator.
 */
using MiraLor;
using MiraLor.LockedFeatures;

namespace PDFEditorApp.WindowsStore.LockedFeatures
{
    public partial class UwpLockedFeatureDialog : TileWindow
    {
        public UwpLockedFeatureDialog(LockedFeatureViewModel lockedFeature)
        {
            InitializeComponent();
            DataContext = new LockedFeaturePromptViewModel(lockedFeature, CommonServiceLocator.ServiceLocator.Current.GetInstance<MiraLor.Utils.Analytics.IGA4Analytics>(), CommonServiceLocator.ServiceLocator.Current.GetInstance<MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability>());
        }
    }
}
