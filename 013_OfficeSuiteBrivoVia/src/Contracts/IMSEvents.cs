/*
 * Extends IFileConvert with one call that logs an event given as string key-value pairs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.BrivoVia.Contracts
{
    public interface IMSEvents:IFileConvert
    {
        Task LogActiveEvent(Dictionary<string, string> eventPayload, System.Threading.CancellationToken cancellationToken);
    }
}
