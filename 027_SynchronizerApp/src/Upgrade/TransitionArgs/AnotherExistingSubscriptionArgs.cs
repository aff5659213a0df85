/*
 * Immutable transition argument carrying the origin store's id and name between dialog steps.
 */
using MiraLor.Controls.Dialogs.DialogStepTransitions;

namespace SynchronizerApp.Upgrade.TransitionArgs;

public class AnotherExistingSubscriptionArgs : ITransitionArguments
{
    public AnotherExistingSubscriptionArgs(string originStoreId, string originStoreName)
    {
        OriginStoreId = originStoreId;
        OriginStoreName = originStoreName;
    }

    public string OriginStoreId { get; }

    public string OriginStoreName { get; }
}
