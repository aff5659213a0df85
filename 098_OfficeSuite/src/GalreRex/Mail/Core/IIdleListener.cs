/*
 * Declares a bool-returning start of listening on a folder id, given graceful and shutdown tokens.
 */
using System.Threading;

namespace OfficeSuite.Mail.Core
{
	public interface IIdleListener
	{
		bool StartListening(int idleFolderId, CancellationToken gracefulCancellation, CancellationToken shutdownCancellation);
	}
}
