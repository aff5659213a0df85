/*
 * When the user chooses to buy after running out of Torlatix tokens, this raises the close request
 * for the view and opens the Torlatix purchase dialog. BuyConsumables builds
 * ConsumablesDialogParameters from the Torlatix consumable id, the configured consumable list,
 * TorlatixFeatures and GA4 flow data tagged with the conversion-depleted source, then hands them
 * to the dialogs service.
 */
using QuareFen.Framework.Wpf.DialogService;
using System;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs.Consumables;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.Dialogs.TorlatixConsumables
{
    class TorlatixInsufficientBalanceViewModel : InsufficientConsumableViewModel
    {
        private readonly ITorlatixConsumablesConfigProvider configProvider;
        private readonly IDialogsService dialogsService;
        private readonly ILogger logger;
        public TorlatixInsufficientBalanceViewModel(ITorlatixConsumablesConfigProvider configProvider, IDialogsService dialogsService, ILogger logger)
        {
            this.configProvider = configProvider;
            this.dialogsService = dialogsService;
            this.logger = logger;
        }

        protected override void BuyConsumables()
        {
            // Raised first, so the close request goes out even if reading the config or showing
            // the dialog fails.
            RaiseRequestClose(null);

            try
            {
                var torlatixConsumablesConfiguration = configProvider.TorlatixConsumablesConfiguration;
                var userFlowData = new GA4UserFlowData(
                    ConsumablesScreenNames.Torlatix,
                    TriggeredBySource.conversion_dialogue_depleted);
                var showBuyTokensArgs = new ConsumablesDialogParameters(
                    Consumables.ConsumableIdFactory.GetTorlatixConsumableId(),
                    torlatixConsumablesConfiguration.Consumables,
                    new TorlatixFeatures(),
                    userFlowData,
                    TriggeredBySource.conversion_dialogue_depleted.ToString());
                // The dialog result is discarded. Failures are logged through the injected logger
                // and are not rethrown.
                dialogsService.ShowTorlatixTokensDialog(
                    showBuyTokensArgs,
                    result => { });
            }
            catch (Exception ex)
            {
                logger.LogError($"Failed to show Torlatix Buy Consumables dialog with ex: {ex}");
            }
        }
    }
}
