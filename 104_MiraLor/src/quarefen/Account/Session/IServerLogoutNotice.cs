using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data;

namespace QuareFen.Account.Session
{
    /// <summary>
    /// Tells the user that the account service ended the session: the service's error, then a prompt to sign in
    /// again.
    /// </summary>
    public interface IServerLogoutNotice
    {
        Task ShowServerErrorAsync(ApiErrorCode code, CancellationToken cancellationToken);

        Task PromptSignInAsync(CancellationToken cancellationToken);
    }
}
