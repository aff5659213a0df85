/*
 * Fetches the event data for one dataset from a CalDAV server, retrying while the server answers
 * without any event data. Execute turns the dataset's resource URI into its parent collection URI
 * and sends a request naming the dataset's unique identifier as its single target. It repeats that
 * request up to the command's MaxAttempts under the context's shutdown token. The last response is
 * returned whether or not it carried data, while a missing resource URI throws
 * InvalidOperationException instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Commands;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.Report;

namespace OfficeSuite.Calendar.Core.Sync.Services.CalDav
{
    internal class CalDavDownloadEventDataProtocolCommandHandler :
        ICommandHandler<CalDavDownloadEventDataCommand, CommandExecutionContext, IEnumerable<CalendarEventData>>
    {
        private readonly ILogger logger;

        private readonly IHttpRequestExecutor requestExecutor;

        private readonly ICalendarAddressService addressService;

        public CalDavDownloadEventDataProtocolCommandHandler(ILogger logger,
            IHttpRequestExecutor requestExecutor,
            ICalendarAddressService addressService)
        {
            this.logger = logger;
            this.requestExecutor = requestExecutor;
            this.addressService = addressService;
        }

        public async Task<IEnumerable<CalendarEventData>> Execute(CalDavDownloadEventDataCommand command,
            CommandExecutionContext context)
        {
            if (command is null) throw new ArgumentNullException(nameof(command));
            if (command.Dataset is null) throw new ArgumentNullException(nameof(command.Dataset));
            if (context is null) throw new ArgumentNullException(nameof(context));

            logger.Log(LogType.INF, $"CalDavDownloadEventDataProtocolCommandHandler: Executed for dataset " +
                                           $"{command?.Dataset?.FirstOrDefault()?.Summary}" +
                                           $" with UID {((CalendarEventLight)command?.Dataset?.FirstOrDefault())?.UniqueIdentifier}");

            // Counting starts at 1, so the loop runs at most MaxAttempts times; with MaxAttempts
            // of zero or less it never runs and the empty sequence below is returned.
            var attempts = 1;
            var maxAttempts = command.MaxAttempts;
            // Starts empty so that a skipped loop still returns a non-null sequence.
            var singleCalendarEventData = Enumerable.Empty<CalendarEventData>();
            var calendarEventDataRequest = addressService
                .BuildResourceUri(command.Dataset.UniqueIdentifier);

            // default for a Uri is null, so this branch runs only when the address service
            // produced a URI.
            if (calendarEventDataRequest != default)
            {
                var relativePath = calendarEventDataRequest.AbsoluteUri.Remove(calendarEventDataRequest.AbsoluteUri.Length - calendarEventDataRequest.Segments.Last().Length);
                var baseUri = new Uri(relativePath);

                // The request lists a single target, the dataset's unique identifier.
                var targetUris = new List<string> { command.Dataset.UniqueIdentifier };

                // The same request object is sent on every attempt.
                var request = new CalendarEventsDataRequest(baseUri, targetUris);

                while (attempts <= maxAttempts)
                {
                    logger.Log(LogType.INF, $"CalDavDownloadEventDataProtocolCommandHandler: Attempt {attempts}/{maxAttempts} for downloading dataset {command.Dataset?.FirstOrDefault()?.Summary} with UID {command.Dataset?.UniqueIdentifier} from server");

                    // Each attempt replaces the previous result, so only the last response is
                    // kept.
                    singleCalendarEventData = await requestExecutor.ExecuteAsync(request, context.ShutdownToken);

                    // Stops at the first response in which any entry has non-null EventData, or at
                    // the final attempt whatever it returned; with MaxAttempts 3 and two empty
                    // answers, the third answer is returned as it is.
                    if (attempts == maxAttempts || singleCalendarEventData.Any(d => d?.EventData != null))
                    {
                        logger.Log(LogType.INF,
                            $"CalDavDownloadEventDataProtocolCommandHandler: Attempt {attempts}/{maxAttempts} for downloading dataset {command.Dataset?.FirstOrDefault()?.Summary} with UID {command.Dataset?.UniqueIdentifier} from server");
                        break;
                    }

                    // Incremented only when another attempt follows, so the warning below is
                    // logged before each retry.
                    attempts++;

                    logger.Log(LogType.WRN, $"CalDavDownloadEventDataProtocolCommandHandler: Calendar server did not return any data for dataset {command?.Dataset?.UniqueIdentifier}. " +
                                                   "\nRetrying...");
                }

                // Reached after a successful attempt or after all attempts are used; when no entry
                // holds event data an error is logged, but the sequence is still returned.
                if (!singleCalendarEventData.Any(d => d?.EventData != null))
                {
                    logger.Log(LogType.ERR, $"CalDavDownloadEventDataProtocolCommandHandler: Error, couldn't build URL for dataset {command?.Dataset?.FirstOrDefault()?.Summary} with UID {((CalendarEventLight)command?.Dataset?.FirstOrDefault())?.UniqueIdentifier}");
                }

                request = null;
            }
            else
            {
                logger.Log(LogType.ERR, $"CalDavDownloadEventDataProtocolCommandHandler: Executed for dataset " +
                                               $"{command?.Dataset?.FirstOrDefault()?.Summary}" +
                                               $" with UID {((CalendarEventLight)command?.Dataset?.FirstOrDefault())?.UniqueIdentifier}");
                // A missing resource URI ends the command with an exception, unlike an empty
                // server answer, which is returned.
                throw new InvalidOperationException($"CalDavDownloadEventDataProtocolCommandHandler: Error, couldn't build URL for dataset " +
                                                                   $"{command?.Dataset?.FirstOrDefault()?.Summary}" +
                                                                   $" with UID {((CalendarEventLight)command?.Dataset?.FirstOrDefault())?.UniqueIdentifier}");
            }

            return singleCalendarEventData;
        }
    }
}
