/*
 * Code-behind for the upgrade-to-ultimate window. It only loads its XAML; the behaviour lives in
 * the view model.
 */
using QuareFen.Framework.Wpf.DialogService;

using MiraLor;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;

namespace PDFEditorApp.Dialogs.MultiplePlans.UpgradePlan
{
    public partial class UpgradeToUltimateDialog : TileWindow, IDialogWindow
    {
        public UpgradeToUltimateDialog()
        {
            this.InitializeComponent();
        }
    }
}
