/*
 * Fetches promotion messages from the shared BrivoVia API instance for one group or several,
 * returning the API's task unawaited so callers own the awaiting and the cancellation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Data.Promotions;

namespace AutoUpdate.Promotions
{
    class PromotionsDownloader
    {
        public Task<IEnumerable<PromotionData>> DownloadPromotionsAsync(System.Threading.CancellationToken cancellationToken, string group, int limit = 10)
        {
            return BrivoVia.Instance.Api.PollMessages(group, limit, cancellationToken);
        }


        /// <summary>
        /// Multi-group variant with the same default limit of 10 as the single-group overload.
        /// </summary>
        public Task<IEnumerable<PromotionData>> DownloadPromotionsAsync(System.Threading.CancellationToken cancellationToken, IEnumerable<string> groups, int limit = 10)
        {
            return BrivoVia.Instance.Api.PollMessagesMultiGroups(groups, limit, cancellationToken);
        }
    }
}
