/*
 * Contract for finding a mailbox's Exchange endpoint with password or OAuth credentials and for
 * checking a server's version; both methods take certificates to ignore and a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Organizer.Common.DataTransfer;

namespace OfficeSuite.Organizer.Exchange.AutoDiscover
{
	public interface IExchangeAutoDiscoverService
	{
		Task<AutoDiscoverResult> AutoDiscoverAsync(string username, string password, bool isOauth, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken);

		bool CheckServerVersion(string serverAddress, string username, string password, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken);

	}
}
