/*
 * Backs a promotional banner for long-term free users. It wraps the promo state in design
 * parameters for the view and exposes an upgrade command that opens the multiple-plans dialog,
 * tagged with a source name and analytics flow data.
 */
using MiraLor.Banderols.UI;
using MiraLor.DialogServices;
using MiraLor.Utils.Analytics;
using PDFEditor.Apps.Common.Utils;

using System.Windows.Input;
using Prism.Commands;

namespace PDFEditorApp.Banderols.LongTermFreeUserBanderol
{
    internal class LongTermFreeUserBanderolViewModel : BanderolViewModel
    {
        public LongTermFreeUserBanderolViewModel(LongTermFreeUserPromoState state, IDialogsService dialogService)
        {
            this.DesignParameters = new LongTermFreeUserPromoDesignParameters(state, false);
            // The lambda captures the dialog service, so the dialog opens each time the command
            // runs and not at construction.
            UpgradeCommand = new DelegateCommand(() => dialogService.ShowWpfMultiplePlansDialog("LongTermFreeUserPromoBanderol", new GA4UserFlowData("ltf_offer", TriggeredBySource.Other)));
        }

        public LongTermFreeUserPromoDesignParameters DesignParameters { get; }

        public ICommand UpgradeCommand { get; }
    }
}
