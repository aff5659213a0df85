/*
 * Queries a CalDAV server for free/busy time. It finds the calendar outbox folder in the local
 * account database, builds that folder's address, posts a free/busy request there, and parses each
 * non-empty response body as iCalendar. The FreeBusy components of all bodies are flattened into
 * one list. Cancellation and disconnection propagate to the caller, while any other failure is
 * logged and yields an empty result.
 */
using Ical.Net;
using Ical.Net.CalendarComponents;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.ProtocolCommands;
using OfficeSuite.Calendar.Storage.Persistance;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.Post;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Storage;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.CommandHandlers.FreeBusy
{
    internal class CalDavQueryFreeBusyCommandHandler : ICommandHandler<QueryFreeBusyProtocolCommand,
        CommandExecutionContext, IEnumerable<Ical.Net.CalendarComponents.FreeBusy>>
    {
        private readonly ICalendarAddressService addressService;
        private readonly ILogger logger;
        private readonly IHttpRequestExecutor requestExecutor;
        private readonly IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory;

        public CalDavQueryFreeBusyCommandHandler(ICalendarAddressService addressService, ILogger logger,
            IHttpRequestExecutor requestExecutor, IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory)
        {
            this.addressService = addressService;
            this.logger = logger;
            this.requestExecutor = requestExecutor;
            this.accountDbContextFactory = accountDbContextFactory;
        }

        /// <summary>
        /// Opens a read-only context and returns the remote id of the first folder whose resource
        /// types include the outbox flag, or null when there is none; the context is disposed
        /// before returning.
        /// </summary>
        private string GetOutboxRemoteId()
        {
            string remoteId = null;
            using (CalendarAccountDbContext dbContext = accountDbContextFactory.CreateReadOnly(default(DbConnectionParams), default(DbContextOptions)))
            {
                var folder = dbContext.Folders.Where(f => f.ResourceTypes.HasFlag(ResourceTypes.CalendarOutbox)).FirstOrDefault();
                if (folder != null)
                {
                    remoteId = folder.RemoteId;
                }
            }
            return remoteId;
        }

        public async Task<IEnumerable<Ical.Net.CalendarComponents.FreeBusy>>
            Execute(QueryFreeBusyProtocolCommand command, CommandExecutionContext context)
        {
            logger.Log(LogType.Debug, $"{nameof(CalDavQueryFreeBusyCommandHandler)}: Executed for request {command?.FreeBusyRequest}");
            // Starts empty so that a missing outbox or a swallowed failure returns an empty
            // sequence rather than null.
            IEnumerable<Ical.Net.CalendarComponents.FreeBusy> freeBusy = Enumerable.Empty<Ical.Net.CalendarComponents.FreeBusy>();
            try
            {
                string outboxRemoteId = GetOutboxRemoteId();
                // Without an outbox there is nowhere to post the query, so the error is logged and
                // the empty result stands.
                if (string.IsNullOrEmpty(outboxRemoteId))
                {
                    logger.Log(LogType.Error, $"{nameof(CalDavQueryFreeBusyCommandHandler)}: Could not find outbox Remote id.");
                }
                else
                {
                    Uri resourceAddress = addressService.BuildResourceUri(outboxRemoteId);

                    // The graceful token is passed through, so cancelling the sync can stop the
                    // HTTP request.
                    IEnumerable<FreeBusyData> data = await requestExecutor.ExecuteAsync(
                    new FreeBusyRequest(resourceAddress, command.FreeBusyRequest), context.GracefulToken);

                    // Parsing runs here, so the catch below also covers parse errors.
                    freeBusy = data.Where(r => !string.IsNullOrEmpty(r.Content))
                        .Select(r => Ical.Net.Calendar.Load(r.Content)).SelectMany(c => c.FreeBusy).ToList();
                }
            }
            catch (OperationCanceledException)
            {
                // Rethrown so that a cancellation reaches the caller instead of looking like an
                // empty free/busy answer.
                throw;
            }
            catch (ConnectionDisconnectedException)
            {
                // Lost connections are also passed up, unlike the errors handled below.
                throw;
            }
            catch (Exception exception)
            {
                // freeBusy is assigned only after ToList succeeds, so after any failure here it
                // still holds the empty sequence from the start.
                logger.Log("CalDavQueryFreeBusyCommandHandler: Failed to retrieve free busy. Request: " + command.FreeBusyRequest);
                logger.LogException(exception);
            }

            logger.Log(LogType.Debug, $"{nameof(CalDavQueryFreeBusyCommandHandler)}: Completed free busy request");

            return freeBusy;
        }
    }
}
