/*
 * Contract with one call that reports an in-app event asynchronously.
 */
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data;

namespace OfficeSuite.BrivoVia.Contracts
{
    public interface IDevices
    {
        Task ReportInAppEvent(InAppEventReport report, System.Threading.CancellationToken ct);
    }
}
