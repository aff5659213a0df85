/*
 * Contract for getting a country code asynchronously, with an optional timeout in milliseconds.
 */
namespace MiraLor.ABTests
{
    using System.Threading.Tasks;

    public interface ICountryCodeProvider
    {
        Task<string> Provide();

        Task<string> Provide(int timeoutMs);
    }
}
