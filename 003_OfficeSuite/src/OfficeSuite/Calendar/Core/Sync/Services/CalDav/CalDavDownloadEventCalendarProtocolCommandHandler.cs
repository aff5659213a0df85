/*
 * Downloads the iCalendar resource for one dataset over CalDAV and parses it into an Ical.Net
 * calendar. Execute builds the resource URI from the dataset's unique identifier and sends a file
 * download request through the injected HTTP executor under the context's graceful token. It then
 * passes the response content to the calendar loader. Cancellation and interrupted connections are
 * logged and rethrown; any other failure is logged and yields a null calendar.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.ProtocolCommands;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.Get;
using OfficeSuite.Protocols.Http.Exceptions;

namespace OfficeSuite.Calendar.Core.Sync.Services.CalDav
{
    /// <summary>
    /// Maps a DownloadEventCalendarProtocolCommand and its execution context to a parsed calendar;
    /// the four injected services are its only state.
    /// </summary>
    internal class CalDavDownloadEventCalendarProtocolCommandHandler :
        ICommandHandler<DownloadEventCalendarProtocolCommand, CommandExecutionContext, Ical.Net.Calendar>
    {
        private readonly ILogger logger;

        private readonly IHttpRequestExecutor requestExecutor;

        private readonly ICalendarAddressService addressService;

        private readonly ICalendarLoader calendarLoader;

        public CalDavDownloadEventCalendarProtocolCommandHandler(ILogger logger,
            IHttpRequestExecutor requestExecutor,
            ICalendarAddressService addressService,
            ICalendarLoader calendarLoader)
        {
            this.logger = logger;
            this.requestExecutor = requestExecutor;
            this.addressService = addressService;
            this.calendarLoader = calendarLoader;
        }

        public async Task<Ical.Net.Calendar> Execute(DownloadEventCalendarProtocolCommand command,
            CommandExecutionContext context)
        {
            if (command is null) throw new ArgumentNullException(nameof(command));
            if (context is null) throw new ArgumentNullException(nameof(context));
            // Dataset is checked here because its UniqueIdentifier is used to build the request
            // URI below.
            if (command.Dataset is null) throw new ArgumentNullException(nameof(command.Dataset));

            logger.Log(LogType.INF, $"CalDavDownloadEventCalendarProtocolCommandHandler: Executed for dataset " +
                                           $"{command?.Dataset?.FirstOrDefault()?.Summary}" +
                                           $" with UID {((CalendarEventLight)command?.Dataset?.FirstOrDefault())?.UniqueIdentifier}");

            // Stays null unless both the download and the parse succeed, and that null is what the
            // caller receives after a swallowed failure.
            Ical.Net.Calendar calendar = null;

            var item = command?.Dataset;

            try
            {
                // The address service maps the unique identifier to the resource URI that the
                // download request targets.
                var currentUrl = addressService.BuildResourceUri(item.UniqueIdentifier);

                logger.Log(LogType.INF, $"CalDavDownloadEventCalendarProtocolCommandHandler: Requesting dataset {item?.UniqueIdentifier} with Summary \"{item?.FirstOrDefault()?.Summary}\"" +
                                               " from server");

                var request = new iCalendarFileDownloadRequest(currentUrl);
                // Runs under the graceful token, so a graceful stop cancels the download and
                // reaches the OperationCanceledException handler below.
                var result = await requestExecutor.ExecuteAsync(request, context.GracefulToken);

                calendar = calendarLoader.LoadCalendar(result.Content);
            }
            catch (OperationCanceledException)
            {
                logger.Log(LogType.ERR, $"CalDavDownloadEventCalendarProtocolCommandHandler: Operation for dataset {item?.UniqueIdentifier} interrupted, because of OperationCanceledException");
                // Rethrown so the caller sees the cancellation rather than a null result.
                throw;
            }
            catch (ConnectionInterruptedException)
            {
                logger.Log(LogType.ERR, $"CalDavDownloadEventCalendarProtocolCommandHandler: Operation for dataset {item?.UniqueIdentifier} interrupted, because of ConnectionInterruptedException");
                // Rethrown for the same reason, so a broken connection is not turned into a null
                // calendar.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception, including one from parsing, is logged at INF level and
                // swallowed; execution continues to the completion log and returns null.
                logger.Log(LogType.INF, $"CalDavDownloadEventCalendarProtocolCommandHandler: Operation for dataset {item?.UniqueIdentifier} failed, because of an exception: \n{ex}");
            }

            logger.Log(LogType.INF, $"CalDavDownloadEventCalendarProtocolCommandHandler: Completed synchronization for dataset " +
                                           $"{command?.Dataset?.FirstOrDefault()?.Summary}" +
                                           $" with UID {((CalendarEventLight)command?.Dataset?.FirstOrDefault())?.UniqueIdentifier}");

            return calendar;
        }
    }
}
