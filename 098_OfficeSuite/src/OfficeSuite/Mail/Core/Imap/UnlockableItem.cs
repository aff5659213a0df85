/*
 * Pairs an item with the release action guarding it, so holders use and unlock it through one
 * object.
 */
using System;

namespace OfficeSuite.Mail.Core.Imap
{
    public class UnlockableItem<TItem> : Unlockable, IUnlockableItem<TItem>
    {
        public TItem Item { get; }
        
        public UnlockableItem(TItem item, Action unlockAction) : base(unlockAction)
        {
            Item = item;
        }
    }
}
