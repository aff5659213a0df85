/*
 * Immutable carrier of a consumable title and a token count, passed between dialog steps as
 * ITransitionArguments; both values are fixed in the constructor.
 */
using MiraLor.Controls.Dialogs.DialogStepTransitions;

namespace MiraLor.Controls.Dialogs.TransitionArguments;

public class BuyConsumablesSuccessArguments : ITransitionArguments
{
    public BuyConsumablesSuccessArguments(string consumableTitle, long numberOfTokens)
    {
        ConsumableTitle = consumableTitle;
        NumberOfTokens = numberOfTokens;
    }

    public string ConsumableTitle { get; }
    public long NumberOfTokens { get; }
}
