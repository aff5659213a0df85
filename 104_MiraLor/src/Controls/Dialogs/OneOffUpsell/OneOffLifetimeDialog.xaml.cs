/*
 * Window for the lifetime one-off upsell dialog. The constructor only loads the markup, and
 * implementing IDialogWindow lets the class serve as a dialog window.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.BrivoVia.Upgrade.StandaloneTrial;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.AutoTrial;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;

namespace MiraLor.Controls.Dialogs.OneOffUpsell
{
    /// <summary>
    /// Interaction logic for OneOffLifetimeDialog.xaml
    /// </summary>
    public partial class OneOffLifetimeDialog : TileWindow, IDialogWindow
    {
        public OneOffLifetimeDialog()
        {
            InitializeComponent();
        }
    }
}
