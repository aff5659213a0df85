/*
 * Logs in with an email and password, with cancellation, and clears login data.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App;

public interface IPremiumLoginService
{
	Task Login(string email, string password, CancellationToken cancellationToken);

	Task ClearLoginData();
}
