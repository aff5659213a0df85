/*
 * Result from an upgrade dialog: a flag for upgrading now, together with an origin string.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Dialogs.DialogResults
{
    public class GoPremiumDialogResult : IDialogResult
    {
        public GoPremiumDialogResult(bool upgradeNow, string clickedBy)
        {
            UpgradeNow = upgradeNow;
            ClickedBy = clickedBy;
        }

        public bool UpgradeNow { get; }

        public string ClickedBy { get; }
    }
}
