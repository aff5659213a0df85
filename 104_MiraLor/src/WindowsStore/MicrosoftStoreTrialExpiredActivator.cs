/*
 * Provides the store build's trial-expired activator, whose Activate accepts an account id.
 */
using MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;

namespace MiraLor.WindowsStore
{
    public class MicrosoftStoreTrialExpiredActivator : ITrialExpiredActivator
    {
        public void Activate(string accountId)
        {
        }
    }
}
