/*
 * Event data with one flag, fixed at construction, telling whether a purchase is not associated
 * with an account.
 */
using System;

namespace MiraLor.WindowsStore;

public class PurchaseAssociatedEventArgs : EventArgs
{
    public PurchaseAssociatedEventArgs(bool hasNotAccountAssociatedPurchase)
    {
        HasNotAssociatedToAccountPurchase = hasNotAccountAssociatedPurchase;
    }

    public bool HasNotAssociatedToAccountPurchase { get; }
}
