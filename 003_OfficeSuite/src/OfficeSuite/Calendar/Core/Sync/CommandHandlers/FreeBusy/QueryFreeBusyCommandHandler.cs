/*
 * Asks the server for free/busy information for a set of attendees over a UTC time range. It
 * builds an iCalendar REQUEST holding a single free/busy request, then sends the serialized text
 * through the command bus as a protocol command. Each returned free/busy component is wrapped in
 * the application's model. Cancellation and disconnection errors reach the caller. Every other
 * failure is only logged, and an empty result is returned.
 */
namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.FreeBusy
{
	using Ical.Net;
	using Ical.Net.CalendarComponents;
	using Ical.Net.DataTypes;
	using OfficeSuite.Calendar.Core.Data;
	using OfficeSuite.Calendar.Core.Sync.Commands.FreeBusy;
	using OfficeSuite.Calendar.Core.Sync.ProtocolCommands;
	using OfficeSuite.Framework;
	using OfficeSuite.Organizer.Core.Sync;
	using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
	using OfficeSuite.Organizer.Core.Sync.Execution;
	using OfficeSuite.Protocols.Http.Exceptions;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using FreeBusyModel = Data.FreeBusy;
	using NetFreeBusy = Ical.Net.CalendarComponents.FreeBusy;

	internal class QueryFreeBusyCommandHandler
		: ICommandHandler<QueryFreeBusyCommand, CommandExecutionContext, IEnumerable<FreeBusyModel>>
	{
		private readonly ICommandBus commandBus;
		private readonly ILogger logger;

		public QueryFreeBusyCommandHandler(ICommandBus commandBus, ILogger logger)
		{
			this.commandBus = commandBus;
			this.logger = logger;
		}

		public async Task<IEnumerable<FreeBusyModel>> Execute(
			QueryFreeBusyCommand command,
			CommandExecutionContext context)
		{
			this.logger.Log(LogType.Log, $"{nameof(QueryFreeBusyCommandHandler)}: Executed for organizer {command?.Organizer}");
			// This default is what the caller receives whenever the request fails with an
			// exception that is swallowed below.
			IEnumerable<FreeBusyModel> freeBusy = Enumerable.Empty<FreeBusyModel>();

			try
			{
				var request = new Calendar()
				{
					Method = "REQUEST"
				};

				// The organizer and each attendee are turned into mailto URIs, so they are
				// expected to be plain addresses without a scheme. A null command fails here,
				// inside the try, and ends as a logged failure with an empty result.
				var freeBusyRequest = NetFreeBusy.CreateRequest(
					new CalDateTime(command.StartUtc, "UTC"),
					new CalDateTime(command.EndUtc, "UTC"),
					new Organizer("mailto:" + command.Organizer),
					command.Attendees.Select(a => new Attendee("mailto:" + a)));

				request.FreeBusy.Add(freeBusyRequest);

				var content = request.GetSerializedContent();
				var response = await this.commandBus.Execute<QueryFreeBusyProtocolCommand, CommandExecutionContext, IEnumerable<NetFreeBusy>>(
					new QueryFreeBusyProtocolCommand(content),
					context);

				// ToList builds the models right away, so errors in building them are caught by
				// this try and do not surface later when the result is enumerated.
				freeBusy = response
					.Select(f => new FreeBusyModel(f))
					.ToList();

				this.logger.Log(LogType.Log, $"{nameof(QueryFreeBusyCommandHandler)}: Completed free busy request for organizer {command?.Organizer}");
			}
			catch (OperationCanceledException)
			{
				// We want to propagate the exception of canceled operations anyways.
				throw;
			}
			catch (ConnectionDisconnectedException)
			{
				// Like cancellation, a dropped connection is passed on to the caller rather than
				// turned into an empty result.
				throw;
			}
			catch (Exception e)
			{
				// Any other exception, including a failure to build the request, is logged with
				// its full text and not rethrown.
				this.logger.Log(LogType.Log, $"{nameof(QueryFreeBusyCommandHandler)}: Operation for organizer {command?.Organizer} failed, because of an exception: \n{e}");
			}

			return freeBusy;
		}
	}
}
