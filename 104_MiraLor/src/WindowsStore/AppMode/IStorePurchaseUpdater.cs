/*
 * Declares one method taking a purchase record and whether a user is logged in.
 */
using QuareFen.BrivoVia.Data;

namespace MiraLor.WindowsStore.AppMode
{
    public interface IStorePurchaseUpdater
    {
        void UpdateStorePurchase(IPurchaseInfo purchase, bool isUserLogged);
    }
}
