/*
 * Banner offering premium users to remove watermarks, running a caller-supplied action when its
 * button is pressed.
 */
using QuareFen.Localization.Resources;
using Prism.Commands;
using System;
using System.Windows.Input;

namespace MiraLor.Banderols.UI.MonetizationWatermarkBanderol
{
    public class MonetizationPremiumRemoveWatermarkBanderolViewModel : MonetizationWatermarkBanderolViewModelBase
    {
        public MonetizationPremiumRemoveWatermarkBanderolViewModel(Action removeWatermarks)
        {
            // Fails construction on a null action, so the command below always has something to
            // invoke.
            ArgumentNullException.ThrowIfNull(removeWatermarks, nameof(removeWatermarks));

            // The action runs every time the command executes; the banner itself does not close or
            // track anything.
            ActionCommand = new DelegateCommand(removeWatermarks.Invoke);
        }

        public override string Text => SharedStrings.SaveWatermarkPremiumRemoveBanderolText;

        public override string ActionText => SharedStrings.RemoveWatermarkBanderolButton;

        public override ICommand ActionCommand { get; }

        /// <summary>
        /// Yields automation IDs "MonetizationPremiumRemoveWatermarkBanderolText" and
        /// "MonetizationPremiumRemoveWatermarkBanderolButton" through the base class.
        /// </summary>
        protected override string AutomationIdPrefix => "MonetizationPremiumRemoveWatermarkBanderol";
    }
}
