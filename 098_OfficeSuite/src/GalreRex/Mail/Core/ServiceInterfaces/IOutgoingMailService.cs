/*
 * Declares an awaitable, cancellable send of outbox messages.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.ServiceInterfaces
{
	public interface IOutgoingMailService
	{
		Task SendOutboxMessages(CancellationToken cancellationToken = default);
	}
}
