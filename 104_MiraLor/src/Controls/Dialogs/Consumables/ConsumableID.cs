/*
 * Pairs the id used for BrivoVia unit lookups and cross-process event mapping with the screen name
 * sent to analytics.
 */
using QuareFen.Windows.Threading;

namespace MiraLor.Controls.Dialogs.Consumables
{
    public class ConsumableID
    {
        public ConsumableID(string brivoViaId, string analyticsScreenName)
        {
            BrivoViaId = brivoViaId;
            AnalyticsScreenName = analyticsScreenName;
        }

        public string BrivoViaId { get; }

        public string AnalyticsScreenName { get; }
    }
}
