/*
 * Synchronize loads a folder by id and passes it to UpdateCalendar, which sends the folder's
 * display name and colour to the server and then decides whether to clear its Modified flag.
 * Cancellation and connection loss propagate out of both methods and leave the flag set.
 * Synchronize logs every other exception. The flag is cleared in a finally block, so it is also
 * cleared when a request fails or is forbidden.
 */
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropPatch;
using OfficeSuite.Protocols.Http.Dav.Domain;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Storage.Enums;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Folders;

/// <summary>
/// Pushes a locally renamed or recoloured calendar to the server and then clears its Modified flag so
/// the change is not sent again.
/// </summary>
internal class CalDavUpdatedFolderSynchronizer : IUpdatedFolderSynchronizer
{
	private readonly IHttpRequestExecutor requestExecutor;
	private readonly ICalendarAccountDbContext dbContext;
	private readonly ILogger logger;
	private readonly ICalendarAddressService addressService;

	public CalDavUpdatedFolderSynchronizer(IHttpRequestExecutor requestExecutor,
		ICalendarAccountDbContext dbContext,
		ILogger logger,
		ICalendarAddressService addressService)
	{
		this.requestExecutor = requestExecutor;
		this.dbContext = dbContext;
		this.logger = logger;
		this.addressService = addressService;
	}

	public async Task Synchronize(ulong folderId, CancellationToken cancellationToken)
	{
		try
		{
			// A missing folder is only logged; no exception reaches the caller.
			var folder = dbContext.Folders.Find(folderId);
			if (folder != null)
			{
				await UpdateCalendar(folder, cancellationToken);
			}
			else
			{
				logger.LogWarn($"{nameof(CalDavUpdatedFolderSynchronizer)}: Folder with Id " +
				                  $"{folderId} doesn't exist in our cache.");
			}
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (ConnectionInterruptedException)
		{
			throw;
		}
		catch (Exception ex)
		{
			// Other failures are logged and swallowed, including the RequestForbiddenException
			// that UpdateCalendar rethrows, so the caller cannot tell them from success.
			logger.LogError(ex);
		}
	}

	private async Task UpdateCalendar(Storage.Entities.Folder folder, CancellationToken cancellationToken)
	{
		var clearFolderFlags = true;

		// Folders flagged as mail account or IMAP folder send no requests, but the finally block
		// still clears their Modified flag.
		var isNotMailAccount = !folder.FolderFlags.HasFlag(FolderFlags.MailAccount) &&
		                       !folder.FolderFlags.HasFlag(FolderFlags.ImapFolder);

		try
		{
			if (isNotMailAccount)
			{
				var properties = GetPropertiesForUpdate(folder);

				// Each property is sent in its own request holding a one-entry dictionary. If one
				// request throws, the rest are not sent.
				foreach (var prop in properties)
				{
					var value = new Dictionary<XName, string>
					{
						[prop.Key] = prop.Value
					};

					var uri = addressService.BuildResourceUri(folder.RemoteId);

					var updateRequest = new UpdateEntityRequest(uri, value);

					await requestExecutor.ExecuteAsync(updateRequest, cancellationToken);
				}
			}
		}
		catch (OperationCanceledException)
		{
			// Cancellation and connection loss keep the Modified flag set so the update is retried on
			// a later sync.
			clearFolderFlags = false;
			throw;
		}
		catch (RequestForbiddenException)
		{
			// A forbidden request is rethrown while clearFolderFlags is still true. The finally
			// block therefore clears Modified and the change is not retried; Synchronize then logs
			// the exception.
			throw;
		}
		catch (ConnectionInterruptedException)
		{
			clearFolderFlags = false;
			throw;
		}
		catch (Exception)
		{
			clearFolderFlags = true;
			if (folder != null)
			{
				// Other failures mark the folder ErrorSyncing and save it. The finally block then
				// clears Modified and saves the folder again.
				folder.SyncStatus = SyncStatus.ErrorSyncing;
				dbContext.Folders.Update(new[] { folder });
			}
		}
		finally
		{
			if (clearFolderFlags)
			{
				folder.ClearFolderFlags(FolderFlags.Modified);

				dbContext.Folders.Update(new[] { folder });
			}
		}
	}

	private IDictionary<XName, string> GetPropertiesForUpdate(Storage.Entities.Folder folder)
	{
		// Both properties are sent on every update, whether or not they changed.
		var dictWithParams = new Dictionary<XName, string>
		{
			{ Protocol.Dav.DisplayName, folder.Name },
			{ Protocol.iCal.CalendarColor, folder.Color },
		};

		return dictWithParams;
	}
}
