/*
 * Key-value bin storage contract, with paged reads and listings by key prefix and cursor, a batch
 * fetch by explicit keys, and writes that carry an optional last-known timestamp.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data;

namespace OfficeSuite.BrivoVia.Contracts
{
    public interface IStorage
    {
        /// <summary>
        /// The limit parameter defaults to 1000 here and in StorageBinList.
        /// </summary>
        Task<BinPagedResult> StorageBinGetAll(string account, string token, string keyPrefix, string cursor, System.Threading.CancellationToken ct, int limit = 1000);
        Task<BinUpdateResult> StorageBinPut(string account, string token, string key, string value, long? lastKnownTimestamp, System.Threading.CancellationToken ct);
        Task<BinPagedResult> StorageBinList(string account, string token, string keyPrefix, string cursor, System.Threading.CancellationToken ct, int limit = 1000);
        Task<List<Blob>> StorageBinGetKeys(string account, string token, List<string> keys, System.Threading.CancellationToken ct);
    }
}
