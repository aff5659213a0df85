using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core
{
    /// <summary>
    /// Contains authentication information for remote service access.
    /// </summary>
    public interface IAuthenticationInfo
    {
        /// <summary>
        /// Indicates if OAuth is used instead of password. 
        /// </summary>
        bool IsOauth { get; }

        /// <summary>
        /// Indicates whether the remote service needs any credentials at all.
        /// </summary>
        bool RequiresAuthentication { get; }

        /// <summary>
        /// Used when IsOauth is true. The token may be fetched asynchronously and can be cancelled.
        /// </summary>
        Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Used for password authentication, together with Password.
        /// </summary>
        string UserName { get; }

        string Password { get; }
    }
}
