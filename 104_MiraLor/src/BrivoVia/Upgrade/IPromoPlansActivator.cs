/*
 * Asynchronous activation, either with no arguments or with GA4 user-flow data and a clickedBy
 * string.
 */
using System.Threading.Tasks;
using MiraLor.Utils.Analytics;

namespace MiraLor.BrivoVia.Upgrade
{
    public interface IPromoPlansActivator
    {
        Task Activate();
        Task Activate(GA4UserFlowData userFlowData, string clickedBy);
    }
}
