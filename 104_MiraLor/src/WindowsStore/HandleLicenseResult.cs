/*
 * Internal read-only result pairing a purchase record with a refresh status, both fixed when the
 * object is created.
 */
using QuareFen.BrivoVia.Data;

namespace MiraLor.WindowsStore
{
    internal class HandleLicenseResult
    {
        public HandleLicenseResult(PurchaseInfoModel purchase, RefreshStatus status)
        {
            this.Purchase = purchase;
            this.RefreshStatus = status;
        }
        public PurchaseInfoModel Purchase { get; }
        public RefreshStatus RefreshStatus { get; }
    }
}
