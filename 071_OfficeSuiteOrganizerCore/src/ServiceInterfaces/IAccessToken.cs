/*
 * Yields an access token value asynchronously; the cancellation token argument is optional.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IAccessToken
    {
        Task<string> GetValueAsync(CancellationToken cancellationToken = default);
    }
}
