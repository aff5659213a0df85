/*
 * Looks up mail addresses that match a search text in the Exchange directory and returns them as
 * MailAddress entries. ResolveName searches only the directory, each result with a non-empty
 * mailbox address is kept, and it is named from the contact display name or else the mailbox name.
 * Errors other than spooler-handled ones are logged and sent to telemetry, and the list collected
 * so far is still returned.
 */
using Microsoft.Exchange.WebServices.Data;
using QuareFen.Telemetry;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

/// <summary>
/// wrapper class for <see cref="ExchangeService.ResolveName(string, ResolveNameSearchLocation, bool)"/>
/// </summary>
internal class SearchMailAddressesCommandHandler(
    ILogger logger, ITelemetry telemetry)
    : ICommandHandler<SearchMailAddressesCommand, ExchangeCommandExecutionContext, IReadOnlyList<MailAddress>>
{
    /// <summary>
    /// Runs synchronously and wraps the list in a completed task, so a failed lookup yields an
    /// empty list rather than a faulted task.
    /// </summary>
    public Task<IReadOnlyList<MailAddress>> Execute(SearchMailAddressesCommand command, ExchangeCommandExecutionContext context,
        CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        var mailAddresses = new List<MailAddress>();
        try
        {
            // The true argument requests contact details, which supply the preferred display name
            // below.
            var resolvedNames = context.ExchangeService.ResolveName(command.Searchtext, ResolveNameSearchLocation.DirectoryOnly, true, gracefulCancellationToken);
        
            foreach (var resolvedName in resolvedNames)
            {
                // Results without a mailbox address are dropped, so no entry with a blank address
                // is returned.
                if (!string.IsNullOrEmpty(resolvedName.Mailbox?.Address))
                {
                    mailAddresses.Add(new MailAddress()
                    {
                        Address = resolvedName.Mailbox.Address,
                        Name = resolvedName.Contact?.DisplayName ?? resolvedName.Mailbox.Name
                    });
                }
            }
        }
        catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
        {
            // Spooler-handled exceptions propagate unchanged, bypassing logging and the fallback
            // result.
            throw;
        }
        catch (ServiceResponseException srsEx)
        {
            logger.LogServiceResponseException(srsEx);
            telemetry.SendServiceResponseException(srsEx, nameof(Execute));
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
            telemetry.SendException(ex);
        }

        return Task.FromResult<IReadOnlyList<MailAddress>>(mailAddresses);
    }
}
