using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data.SavePayment;
using OfficeSuite.BrivoVia.Data;

namespace OfficeSuite.BrivoVia.Contracts
{
    /// <summary>
    /// The service's applications module: installations, messages and tokens for this client.
    /// </summary>
    public interface IApplications
    {
        Task ClientInstalled(string installationId, Dictionary<string, string> payload, CancellationToken ct);
        Task<IEnumerable<MiraLor.BrivoVia.Data.Promotions.PromotionData>> PollMessages(string group, int limit, CancellationToken ct);
        Task<IEnumerable<MiraLor.BrivoVia.Data.Promotions.PromotionData>> PollMessagesMultiGroups(IEnumerable<string> groups, int limit, CancellationToken ct);
        Task<string> GetAzureAdAccessToken(AzureTokenPayload payload, CancellationToken ct);
        Task SaveDeviceInfo(FirebaseTokenPayload info, CancellationToken ct);
        Task SaveDeviceInfo(WebPushToken info, CancellationToken ct);
    }
}
