/*
 * Queries consumable balances and settings by type or request. Each query has two overloads, one
 * without and one with explicit account and token strings.
 */
using System.Threading.Tasks;

namespace OfficeSuite.BrivoVia.Contracts
{
    public interface IConsumables
    {
        Task<long> GetAvailableConsumables(string type, System.Threading.CancellationToken ct);
        Task<long> GetAvailableConsumables(string account, string token, string type, System.Threading.CancellationToken ct);
        Task<Data.ConsumableSettings> GetConsumableSettings(Data.ConsumableSettingsRequest request, System.Threading.CancellationToken ct);
        Task<Data.ConsumableSettings> GetConsumableSettings(string account, string token, Data.ConsumableSettingsRequest request, System.Threading.CancellationToken ct);
    }
}
