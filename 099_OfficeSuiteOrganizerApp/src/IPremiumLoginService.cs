/*
 * Logs in asynchronously with an email and password, cancellable by token, and clears login data
 * synchronously.
 */
using System.Threading.Tasks;
using System.Threading;

namespace OfficeSuite.Organizer.App
{
    public interface IPremiumLoginService
    {
        Task Login(string email, string password, CancellationToken cancellationToken);
        void ClearLoginData();
    }
}
