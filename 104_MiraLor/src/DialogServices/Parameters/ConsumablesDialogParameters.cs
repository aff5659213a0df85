using System.Collections.Generic;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.Consumables;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager.Consumables;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the consumable purchase wizard and is handed on to its first step: which consumable,
    /// the packs on offer, the features the success step lists, and what opened it.
    /// </summary>
    public class ConsumablesDialogParameters : IDialogParameters, ITransitionArguments
    {
        public ConsumablesDialogParameters(ConsumableID consumableID, IEnumerable<ConsumableConfig> consumableConfigs,
            IConsumableFeatures consumableFeatures, GA4UserFlowData userFlowData, string clickedBy)
        {
            ConsumableID = consumableID;
            ConsumableConfigs = consumableConfigs;
            ConsumableFeatures = consumableFeatures;
            UserFlowData = userFlowData;
            ClickedBy = clickedBy;
        }

        public ConsumableID ConsumableID { get; }

        public IEnumerable<ConsumableConfig> ConsumableConfigs { get; }

        public IConsumableFeatures ConsumableFeatures { get; }

        public GA4UserFlowData UserFlowData { get; }

        public string ClickedBy { get; }
    }
}
