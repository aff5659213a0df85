/*
 * Immutable transition argument bundling the subscription to cancel and the one to extend, each as
 * a store id and an in-app id, plus a day count and an amount.
 */
using MiraLor.Controls.Dialogs.DialogStepTransitions;

namespace SynchronizerApp.Upgrade.TransitionArgs;

public class ExtendPremiumFailedTransitionArgs : ITransitionArguments
{
    /// <summary>
    /// Values are stored exactly as given, with no null or range checks. RemainingMoney is kept as
    /// a string, so any formatting must happen before construction.
    /// </summary>
    public ExtendPremiumFailedTransitionArgs(
        string subscriptionToCancelStoreId, 
        string subscriptionToCancelInApp, 
        string subscriptionToExtendStoreId, 
        string subscriptionToExtendInApp, 
        int daysToExtend, 
        string remainingMoney)
    {
        SubscriptionToCancelStoreId = subscriptionToCancelStoreId;
        SubscriptionToCancelInApp = subscriptionToCancelInApp;
        SubscriptionToExtendStoreId = subscriptionToExtendStoreId;
        SubscriptionToExtendInApp = subscriptionToExtendInApp;
        DaysToExtend = daysToExtend;
        RemainingMoney = remainingMoney;
    }

    public string SubscriptionToCancelStoreId { get; }

    public string SubscriptionToCancelInApp { get; }

    public string SubscriptionToExtendStoreId { get; }

    public string SubscriptionToExtendInApp { get; }

    public int DaysToExtend { get; }

    public string RemainingMoney { get; }
}
