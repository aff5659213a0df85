/*
 * Declares an asynchronous contract that supplies exchange-code parameters as one string.
 */
using System.Threading.Tasks;

namespace QuareFen.Core.Contracts.Interfaces
{
    public interface ILoginDataProvider
    {
        Task<string> GetExchangeCodeParameters();
    }
}
