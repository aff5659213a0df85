/*
 * Merges ten capability contracts into one client interface and adds one call that takes account,
 * token, file account and key, and request items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data;

namespace OfficeSuite.BrivoVia.Contracts
{
    public interface IBrivoVia: IPayments, IConnect, IFiles, IStorage, 
        IAuth, ISubscriptions,IProfile, IApplications, IFilesSync, IConsumables
    {
        Task<IEnumerable<AccountDeviceInfo>> GetAccountDeviceInfos(
            string account, string token,
            string fileAccount, string fileKey,
            IEnumerable<AccountDeviceInfoRequestItem> items,
            System.Threading.CancellationToken ct
        );
    }
}
