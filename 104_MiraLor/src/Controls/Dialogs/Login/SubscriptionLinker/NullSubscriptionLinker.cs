/*
 * A linker that never links: ShouldLink returns false, and Link completes immediately with a null
 * result.
 */
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data.SavePayment;

namespace MiraLor.Controls.Dialogs.Login.SubscriptionLinker
{
    public class NullSubscriptionLinker : ISubscriptionLinker
    {
        public bool ShouldLink()
        {
            return false;
        }

        public Task<SavePaymentResult> Link(string account, string token, string clickedBy)
        {
            return Task.FromResult<SavePaymentResult>(null);
        }
    }
}
