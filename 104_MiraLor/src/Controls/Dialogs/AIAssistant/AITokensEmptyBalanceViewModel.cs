/*
 * When the user chooses to buy after running out of AI tokens, this raises the close request for
 * the insufficient-balance view and opens the AI token purchase dialog. BuyConsumables overrides
 * the base view model's hook. It builds ConsumablesDialogParameters from the AI consumable id, the
 * configured AI consumable list, AIFeatures and GA4 flow data, then hands them to the dialogs
 * service.
 */
using QuareFen.Framework.Wpf.DialogService;
using System;

using MiraLor.Controls.Consumables;
using MiraLor.Controls.Dialogs.Consumables;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Controls.Dialogs.AIAssistant;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.TagManager.Providers.AIAssistant;
using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.Dialogs.AIAssistant
{
    internal class AITokensEmptyBalanceViewModel : InsufficientConsumableViewModel
    {
        private readonly IAIAssistantConfigProvider aiAssistantConfigProvider;
        private readonly IDialogsService dialogsService;

        public AITokensEmptyBalanceViewModel(IAIAssistantConfigProvider aiAssistantConfigProvider, IDialogsService dialogsService)
        {
            this.aiAssistantConfigProvider = aiAssistantConfigProvider;
            this.dialogsService = dialogsService;
        }

        protected override void BuyConsumables()
        {
            // The close request is raised before anything else, so it goes out even when building
            // or showing the purchase dialog fails below.
            RaiseRequestClose(null);

            try
            {
                var aiAssistantConfig = aiAssistantConfigProvider.AIAssistantConfiguration;
                var userFlowData = new GA4UserFlowData(
                            ConsumablesScreenNames.AI,
                            TriggeredBySource.ai_dialogue_depleted);
                var showBuyTokensArgs = new ConsumablesDialogParameters(
                            Consumables.ConsumableIdFactory.GetAIConsumableId(),
                            aiAssistantConfig.AIConsumableConfigs,
                            new AIFeatures(),
                            userFlowData,
                            TriggeredBySource.ai_dialogue_depleted.ToString());
                // The purchase dialog's result is ignored. Any exception from the config provider
                // or the dialog service is only logged and is not rethrown.
                dialogsService.ShowAITokensDialog(
                                    showBuyTokensArgs,
                                    result => { });
            }
            catch (Exception ex)
            {
                QuareFen.Logging.Log.WriteError(nameof(AITokensEmptyBalanceViewModel), "Failed to show AI Tokens dialog with ex: {0}", ex);
            }
        }
    }
}
