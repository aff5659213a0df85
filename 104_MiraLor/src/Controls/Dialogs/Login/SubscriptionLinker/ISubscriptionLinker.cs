using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data.SavePayment;

namespace MiraLor.Controls.Dialogs.Login.SubscriptionLinker
{
    /// <summary>
    /// Ties a purchase made before sign-in (in the store, on this device) to the account that has
    /// just signed in.
    /// </summary>
    public interface ISubscriptionLinker
    {
        bool ShouldLink();

        Task<SavePaymentResult> Link(string account, string token, string clickedBy);
    }
}
