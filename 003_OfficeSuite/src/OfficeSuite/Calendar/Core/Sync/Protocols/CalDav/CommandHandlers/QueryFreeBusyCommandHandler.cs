/*
 * Answers a QueryFreeBusyCommand by asking the free/busy data provider for the command's time
 * range, organizer and attendees, and returns whatever that provider fetches.
 */
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.CommandHandlers;

internal class QueryFreeBusyCommandHandler : ICommandHandler<QueryFreeBusyCommand, CommandExecutionContext, IEnumerable<FreeBusy>>
{
	#region Construction

	public QueryFreeBusyCommandHandler(IFreeBusyDataProvider freeBusyDataProvider)
	{
		this.freeBusyDataProvider = freeBusyDataProvider;
	}

	#endregion

	#region Methods

	public Task<IEnumerable<FreeBusy>> Execute(QueryFreeBusyCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
	{
		// Only the shutdown token is forwarded; the graceful token is not passed on, so a graceful
		// cancellation does not stop the fetch.
		return freeBusyDataProvider.Fetch(command.StartUtc, command.EndUtc, command.Organizer, command.Attendees, shutdownCancellationToken);
	}

	#endregion

	#region Fields

	private readonly IFreeBusyDataProvider freeBusyDataProvider;

	#endregion
}
