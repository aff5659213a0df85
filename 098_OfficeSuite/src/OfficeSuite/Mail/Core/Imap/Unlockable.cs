/*
 * Runs a supplied release action when unlocked or disposed, so a using block releases
 * automatically.
 */
using System;

namespace OfficeSuite.Mail.Core.Imap
{
    public class Unlockable : IUnlockable
    {
        private readonly Action unlockAction;
        
        public Unlockable(Action unlockAction)
        {
            this.unlockAction = unlockAction;
        }

        public void Unlock()
        {
            // A null action makes this a no-op, and each repeated call runs the action again.
            unlockAction?.Invoke();
        }

        public void Dispose()
        {
            Unlock();
        }
    }
}
