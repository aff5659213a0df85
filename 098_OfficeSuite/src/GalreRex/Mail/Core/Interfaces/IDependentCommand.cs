/*
 * Declares synchronous execution with optional cancellation and separate optional shutdown tokens.
 */
using System.Threading;

namespace OfficeSuite.Mail.Core.Interfaces
{
	public interface IDependentCommand
	{
		void Execute(CancellationToken cancellationToken = default(CancellationToken), CancellationToken shutdownToken = default(CancellationToken));
	}
}
