/*
 * Declares an awaitable, cancellable synchronization of the account.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.ServiceInterfaces
{
	public interface IRemoteStoreService
	{
		Task SyncAccount(CancellationToken cancellationToken = default);
	}
}
