/*
 * Loads user data asynchronously as an OfficeSuiteUrl.IUserData, with cancellation supported
 * through the token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.BrivoVia
{
    public interface IUserDataLoader
    {
        Task<OfficeSuiteUrl.IUserData> LoadAsync(CancellationToken cancellationToken);
    }
}
