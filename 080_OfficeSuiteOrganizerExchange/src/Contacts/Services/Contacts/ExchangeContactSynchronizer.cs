/*
 * Wraps the shared contact synchronization with Exchange-specific error handling. The constructor
 * passes the new, updated and removed synchronizers to the base class, and SynchronizeInternal
 * runs the base logic inside a try block. Exceptions that
 * ServiceExceptionHelper.IsSpoolerHandledException accepts are rethrown to the caller. Every other
 * exception is logged, reported to telemetry and then swallowed, so the method returns normally
 * after a failed contact.
 */
using Microsoft.Exchange.WebServices.Data;
using QuareFen.Telemetry;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Contacts;
using OfficeSuite.Contacts.Core.Sync.Services.Contacts;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;
using Contact = OfficeSuite.Contacts.Storage.Entities.Contact;

namespace OfficeSuite.Organizer.Exchange.Contacts.Services.Contacts;

internal class ExchangeContactSynchronizer : ContactSynchronizer
{
    /// <summary>
    /// Receives the exception reports from both non-rethrowing catch blocks of SynchronizeInternal.
    /// </summary>
    private readonly ITelemetry telemetry;

    public ExchangeContactSynchronizer(
        ILogger logger,
        IContactsProvider contactsProvider,
        IContactsFolderDataService folderDataService,
        INewContactSynchronizer newContactSynchronizer,
        IUpdatedContactSynchronizer updatedContactSynchronizer,
        IRemovedContactSynchronizer removedContactSynchronizer,
        ITelemetry telemetry) 
        : base(logger, contactsProvider, folderDataService, newContactSynchronizer, updatedContactSynchronizer, removedContactSynchronizer)
    {
        this.telemetry = telemetry;
    }

    protected override async Task SynchronizeInternal(Contact contact, SyncFlag syncFlag, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        try
        {
            await base.SynchronizeInternal(contact, syncFlag, gracefulCancellationToken, shutdownCancellationToken);
        }
        catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
        {
            // The filtered clause is listed first, so an exception it accepts is rethrown even
            // when that exception is also a ServiceResponseException.
            throw;
        }
        catch (ServiceResponseException serviceEx)
        {
            // A service error is logged with its server error code, then goes through the
            // dedicated service-exception logging and telemetry path instead of the generic one.
            logger.LogError($"{nameof(ExchangeContactSynchronizer)}.{nameof(SynchronizeInternal)}: Failed to synchronize contact with error code: {serviceEx.ErrorCode}. Exception:");
            logger.LogServiceResponseException(serviceEx);
            telemetry.SendServiceResponseException(serviceEx, nameof(SynchronizeInternal));
        }
        catch (Exception ex)
        {
            // Any other exception is logged with its details, sent to telemetry and then dropped,
            // without being rethrown.
            logger.LogError($"{nameof(ExchangeContactSynchronizer)}.{nameof(SynchronizeInternal)}: Failed to synchronize contact. Exception:", ex);
            telemetry.SendException(ex);
        }
    }
}
