/*
 * Pushes one local calendar event dataset, made of an optional root event and its overridden child
 * occurrences, to Exchange through the EWS managed API, and returns the server ids and change keys
 * for what was written. Synchronize is the entry point. For Create or Update it builds an EWS
 * recurrence from a recurring root, saves or updates the root appointment, deletes occurrences
 * removed locally and server children with no local match, then saves each child. For Delete it
 * removes either the whole series or only the children flagged Removed. A new root must be saved
 * before its children, because children bind to occurrences through the root's RemoteId, which
 * Synchronize writes back after the save. Failures for a single child are logged and sent to
 * telemetry without stopping the others, while exceptions matched by
 * ServiceExceptionHelper.IsSpoolerHandledException are rethrown.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Exchange.Calendar.Services.Events.Internal;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;
using OfficeSuite.Storage.Collections;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;
using Folder = OfficeSuite.Calendar.Storage.Entities.Folder;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events;

#nullable enable

internal class ExchangeDatasetToServerSynchronizer : IDatasetToServerProtocolSynchronizer
{
	private readonly ILogger logger;
	private readonly IExchangeAppointmentSetDownloader appointmentSetDownloader;
	private readonly IExchangeAppointmentUpdater appointmentUpdater;
	private readonly IExchangeOccurrenceNumberCalculator occurrenceNumberCalculator;
	private readonly IExchangeRecurrenceFactory recurrenceFactory;
	private readonly ITelemetry telemetry;

	/// <summary>
	/// Shared by every Bind, Save, Update and DeleteItems call, so all server traffic of one
	/// instance goes through the same EWS connection.
	/// </summary>
	private readonly ExchangeService exchangeService;
	/// <summary>
	/// Compared with the appointment organizer in DeleteAppointment to decide between declining and
	/// cancelling.
	/// </summary>
	private readonly string accountEmailAddress;

	public ExchangeDatasetToServerSynchronizer(ILogger logger,
		ExchangeService exchangeService,
		IExchangeAppointmentSetDownloader appointmentSetDownloader,
		IExchangeAppointmentUpdater appointmentUpdater,
		IExchangeOccurrenceNumberCalculator occurrenceNumberCalculator,
		IExchangeRecurrenceFactory recurrenceFactory,
		IAccountEmailAddressService emailAddressService,
		ITelemetry telemetry)
	{
		this.logger = logger;
		this.exchangeService = exchangeService;

		this.appointmentSetDownloader = appointmentSetDownloader;
		this.appointmentUpdater = appointmentUpdater;
		this.occurrenceNumberCalculator = occurrenceNumberCalculator;
		this.recurrenceFactory = recurrenceFactory;
		this.telemetry = telemetry;
		// Read once at construction and null-forgiven, so later calls compare against whatever
		// address the service returned at that moment.
		accountEmailAddress = emailAddressService.GetCurrentAccountEmailAddress()!;
	}

	/// <summary>
	/// Splits the server appointments into a root, meaning the one without ICalRecurrenceId (the
	/// last one wins if several lack it), and children. It then matches children against
	/// dataset.Children by RemoteId == UniqueId. For example, local children with RemoteIds {A, B}
	/// and server children {B, C} give FirstNotSecond {A}, SecondNotFirst {C} and ExistsInBoth {B}.
	/// </summary>
	private StateComparison CompareState(EventDataset dataset, IReadOnlyList<Appointment> appointments)
	{
		Appointment? exchangeRootEvent = null;
		List<Appointment> exchangeChildren = new List<Appointment>(appointments.Count);

		foreach (Appointment appointment in appointments)
		{
			if (!appointment.ICalRecurrenceId.HasValue)
			{
				exchangeRootEvent = appointment;
			}
			else
			{
				exchangeChildren.Add(appointment);
			}
		}

		IEnumerable<CalendarEvent> firstNotSecond =
			dataset.Children.Where(c => !exchangeChildren.Any(oc => c.RemoteId == oc.Id.UniqueId));
		IEnumerable<Appointment> secondNotFirst = exchangeChildren.Where(c =>
			!dataset.Children.Any(oc => c.Id.UniqueId == oc.RemoteId));
		// Except relies on CalendarEvent equality, so ExistsInBoth is every local child that was
		// not put in FirstNotSecond.
		IEnumerable<CalendarEvent> existsInBoth = dataset.Children.Except(firstNotSecond);

		// Starts at Rootless and ORs in a flag for each side that has a root, so a root on both
		// sides yields RootInFirst | RootInSecond.
		DatasetRootComparison rootState = DatasetRootComparison.Rootless;
		if (dataset.HasRoot)
		{
			rootState |= DatasetRootComparison.RootInFirst;
		}

		if (exchangeRootEvent != null)
		{
			rootState |= DatasetRootComparison.RootInSecond;
		}

		return new StateComparison(firstNotSecond, secondNotFirst, existsInBoth, rootState);
	}

	/// <summary>
	/// Copies every sequence into a List, so the lazy Where queries built in CompareState are
	/// evaluated once here, and later changes to the source collections do not alter the
	/// comparison.
	/// </summary>
	public class StateComparison
	{
		public StateComparison(IEnumerable<CalendarEvent> firstNotSecond,
			IEnumerable<Appointment> secondNotFirst,
			IEnumerable<CalendarEvent> existsInBoth,
			DatasetRootComparison rootState)
		{
			FirstNotSecond = new List<CalendarEvent>(firstNotSecond);
			SecondNotFirst = new List<Appointment>(secondNotFirst);
			FirstNotSecond = new List<CalendarEvent>(firstNotSecond);
			ExistsInBoth = new List<CalendarEvent>(existsInBoth);
			RootState = rootState;
		}

		public IReadOnlyList<CalendarEvent> FirstNotSecond { get; }
		public IReadOnlyList<Appointment> SecondNotFirst { get; }
		public IReadOnlyList<CalendarEvent> ExistsInBoth { get; }
		public DatasetRootComparison RootState { get; }
	}

	/// <summary>
	/// Picks the EWS update mode for an event. Without SendEmail on the event the result is
	/// SendToNone whatever the attendees carry. With it, the result is SendOnlyToChanged when every
	/// attendee also has SendEmail. If even one attendee lacks SendEmail, for example A flagged and
	/// B not, the result is SendToChangedAndSaveCopy.
	/// </summary>
	private Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode GetEmailFlag(
		CalendarEvent calendarEvent)
	{
		var result = Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode.SendToNone;

		if (calendarEvent.SyncFlag.HasFlag(SyncFlag.SendEmail))
		{
			result = Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode
				.SendOnlyToChanged;
			// If there is at least one attendee without the Email flag, use a different mode
			if (calendarEvent.Attendees.Any(x => !x.SyncFlag.HasFlag(SyncFlag.SendEmail)))
			{
				result = Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode
					.SendToChangedAndSaveCopy;
			}
		}

		return result;
	}

	/// <summary>
	/// Returns null for a rootless dataset. A root without RemoteId is created on the server in
	/// folder.RemoteId. A root with one is bound, overwritten with local values and updated. The
	/// occurrence number -1 tells the updater it is filling the master rather than an indexed
	/// occurrence.
	/// </summary>
	private Microsoft.Exchange.WebServices.Data.Appointment? SyncRoot(Folder folder, CalendarEvent? rootEvent,
		Microsoft.Exchange.WebServices.Data.Recurrence? recurrence,
		CancellationToken cancellationToken)
	{
		bool sendEmails = rootEvent.SyncFlag.HasFlag(SyncFlag.SendEmail);

		Microsoft.Exchange.WebServices.Data.Appointment? rootAppointment = null;

		if (rootEvent is null)
		{
			logger.LogInfo($"ExchangeDatasetToServerSynchronizer: The root event is rootless.");
		}
		else
		{
			logger.LogInfo($"ExchangeDatasetToServerSynchronizer: The root event is with subject {rootEvent.Summary}.");
			if (rootEvent.RemoteId is null)
			{
				logger.LogInfo($"ExchangeDatasetToServerSynchronizer: The root event is new locally.");
				rootAppointment = new Microsoft.Exchange.WebServices.Data.Appointment(exchangeService);
				appointmentUpdater.Update(rootAppointment, rootEvent, -1, recurrence!, rootEvent);

				var folderId = new Microsoft.Exchange.WebServices.Data.FolderId(folder.RemoteId);
				// New items take a SendInvitationsMode, either all attendees or none, while
				// updates below use the finer mode from GetEmailFlag.
				rootAppointment.Save(folderId,
					sendEmails
						? Microsoft.Exchange.WebServices.Data.SendInvitationsMode.SendToAllAndSaveCopy
						: Microsoft.Exchange.WebServices.Data.SendInvitationsMode.SendToNone,
					cancellationToken);

				logger.LogInfo(
					$"ExchangeDatasetToServerSynchronizer: The root event is synced as new to the server.");
			}
			else
			{
				// Binds with ExchangeHelper.CalendarAppointmentPropertySet so the updater and the
				// later DeletedOccurrences lookup see the properties they need.
				rootAppointment =
					Microsoft.Exchange.WebServices.Data.Appointment.Bind(exchangeService,
						new Microsoft.Exchange.WebServices.Data.ItemId(rootEvent.RemoteId),
						ExchangeHelper.CalendarAppointmentPropertySet, cancellationToken);

				logger.LogInfo(
					$"ExchangeDatasetToServerSynchronizer: The root event is updated locally.");
				appointmentUpdater.Update(rootAppointment, rootEvent, -1, recurrence!, rootEvent);

				// AlwaysOverwrite makes local values win over server edits made since the last
				// sync, instead of failing on a stale change key.
				rootAppointment.Update(Microsoft.Exchange.WebServices.Data.ConflictResolutionMode.AlwaysOverwrite,
					GetEmailFlag(rootEvent), cancellationToken);

				logger.LogInfo(
					$"ExchangeDatasetToServerSynchronizer: The root event is synced as updated to the server.");
			}
		}

		return rootAppointment;
	}

	private bool ShouldSendEmail(CalendarEvent calendarEvent)
	{
		return calendarEvent.SyncFlag.HasFlag(SyncFlag.SendEmail);
	}

	/// <summary>
	/// Only does anything for recurring roots. It removes from the local deleted-occurrence ticks
	/// every entry the server already lists as deleted. Each remaining tick becomes an occurrence
	/// index, and those occurrences are hard-deleted in one batch. For example, local ticks {T1,
	/// T2} with T1 already deleted on the server leave only T2 to be sent.
	/// </summary>
	private void SyncRemovedOccurrences(CalendarEvent rootEvent, Appointment rootAppointment,
		CancellationToken cancellationToken)
	{
		if (rootEvent.RecurrenceType == EventRecurrenceType.Recurring)
		{
			SingleColumnLongCollection calendarEventRemovedOccurences = (SingleColumnLongCollection)rootEvent.DeletedOcurrences;

			if (calendarEventRemovedOccurences.Count > 0)
			{
				logger.LogInfo(
					$"ExchangeDatasetToServerSynchronizer: The root event locally has the following deleted occurrences: " +
					calendarEventRemovedOccurences.SerializedValue);
			}

			if (rootAppointment.TryGetProperty(AppointmentSchema.DeletedOccurrences,
				    out DeletedOccurrenceInfoCollection deletedOccurences) && deletedOccurences != null)
			{
				logger.LogInfo(
					$"ExchangeDatasetToServerSynchronizer: The root event on the server has the following deleted occurrences: " +
					string.Join(",", deletedOccurences.Select(x => x.OriginalStart.Ticks)));
				// Remove deleted from the CalendarEvent dataset
				foreach (DeletedOccurrenceInfo deletedOccurrence in deletedOccurences)
				{
					// The Remove result is discarded because a server deletion absent locally
					// needs no action.
					_ = calendarEventRemovedOccurences.Remove(deletedOccurrence.OriginalStart.Ticks);
				}
			}

			var exchangeRemovedOccurrences = new List<AppointmentOccurrenceId>();
			foreach (long eventRemovedOccurrence in calendarEventRemovedOccurences)
			{
				// The stored ticks are UTC. For timed events both the series start and the
				// occurrence start are converted into the root's start time zone, so the
				// calculator compares them in the same local frame. All-day values are used
				// unconverted.
				DateTime originalStart = rootEvent.StartDateTime;
				var utcOccurrenceStart = new DateTime(eventRemovedOccurrence, DateTimeKind.Utc);
				if (!rootEvent.IsAllDay)
				{
					originalStart = originalStart.FromUtc(rootEvent.StartDateTimeZoneId);
					utcOccurrenceStart = utcOccurrenceStart.FromUtc(rootEvent.StartDateTimeZoneId);
				}

				// Uses the server's recurrence, not the locally built one, so the index matches
				// the series as Exchange holds it.
				int occurrenceNumber = occurrenceNumberCalculator.CalculateOccurrenceNumber(originalStart,
					rootAppointment.Recurrence, utcOccurrenceStart);

				// An occurrence is addressed by the master's UniqueId plus its index, so no
				// separate occurrence id has to be known.
				var deletedOccurrence = new AppointmentOccurrenceId(rootAppointment.Id.UniqueId, occurrenceNumber);
				exchangeRemovedOccurrences.Add(deletedOccurrence);
			}

			if (exchangeRemovedOccurrences.Count > 0)
			{
				// Logs the pruned local collection, which is exactly what is about to be deleted.
				logger.LogInfo(
					$"ExchangeDatasetToServerSynchronizer: Syncing removed occurrences: " +
					calendarEventRemovedOccurences.SerializedValue);
				bool sendEmails = ShouldSendEmail(rootEvent);
				// One DeleteItems call for all removed occurrences, which sends cancellations to
				// everyone only when the root carries SendEmail.
				exchangeService.DeleteItems(exchangeRemovedOccurrences,
					DeleteMode.HardDelete,
					sendEmails
						? SendCancellationsMode.SendToAllAndSaveCopy
						: SendCancellationsMode.SendToNone,
					affectedTaskOccurrences: AffectedTaskOccurrence.AllOccurrences,
					cancellationToken: cancellationToken);
			}
		}
	}

	/// <summary>
	/// Deletes each server child that has no local counterpart. Cancellations are sent when the
	/// root has SendEmail, and also whenever there is no root. Each deletion has its own try, so a
	/// failed child is logged and reported to telemetry and the loop continues.
	/// </summary>
	private void SyncRemovedChildren(CalendarEvent? rootEvent,
		IReadOnlyList<Microsoft.Exchange.WebServices.Data.Appointment> removedAppointments,
		CancellationToken cancellationToken)
	{
		bool sendEmails = rootEvent is null || ShouldSendEmail(rootEvent);

		foreach (var removedAppointment in removedAppointments)
		{
			logger.LogInfo(
				$"ExchangeDatasetToServerSynchronizer: The child event is removed with recurrence Id: {removedAppointment.GetICalRecurrenceIdUtcTicks(rootEvent.IsAllDay)}, StartDate: {removedAppointment.Start}, and subject: {removedAppointment.Subject}.");

			try
			{
				removedAppointment.Delete(DeleteMode.HardDelete,
					sendEmails
						? SendCancellationsMode.SendToAllAndSaveCopy
						: SendCancellationsMode.SendToNone, cancellationToken);
			}
			catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
			{
				throw;
			}
			catch (ServiceResponseException ex)
			{
				logger.LogError(
					$"{nameof(ExchangeDatasetToServerSynchronizer)}.{nameof(SyncRemovedChildren)}: Failed to synchronize event {rootEvent?.Summary} with RemoteId {rootEvent?.RemoteId}. Exception:");
				logger.LogServiceResponseException(ex);
				telemetry.SendServiceResponseException(ex, nameof(SyncRemovedChildren));
			}
			catch (Exception ex)
			{
				logger.LogError(
					$"{nameof(ExchangeDatasetToServerSynchronizer)}.{nameof(SyncRemovedChildren)}: Failed to synchronize event {rootEvent?.Summary} with RemoteId {rootEvent?.RemoteId}. Exception:",
					ex);
				telemetry.SendException(ex);
			}
		}
	}

	/// <summary>
	/// A rootless child is bound by its own RemoteId, or created as a new appointment when it has
	/// none, and then saved into the folder. A child of a root is always an existing occurrence of
	/// the root's series: its index is computed from the series start and the child's
	/// RecurrenceIdDateTime, and it is bound through the root's RemoteId, so the root must already
	/// exist on the server.
	/// </summary>
	private Microsoft.Exchange.WebServices.Data.Appointment SyncOverriddenOccurrence(CalendarEvent? rootEvent,
		Microsoft.Exchange.WebServices.Data.Recurrence? recurrence,
		CalendarEvent localEvent,
		Folder folder, CancellationToken cancellationToken)
	{
		Microsoft.Exchange.WebServices.Data.Appointment occurrence;
		bool newOccurrence = false;
		int occurrenceNumber;
		bool hasRemoteId = !string.IsNullOrEmpty(localEvent.RemoteId);

		logger.LogInfo(
			$"ExchangeDatasetToServerSynchronizer: The child event is " +
			$"{(hasRemoteId ? "updated" : "new")} with recurrence Id: {localEvent.RecurrenceId}, " +
			$"StartDate: {localEvent.StartDateTime}, and subject: {localEvent.Summary}.");
		if (rootEvent is null)
		{
			occurrenceNumber = -1;

			logger.LogInfo(
				$"ExchangeDatasetToServerSynchronizer: The child event is a rootless occurrence");

			if (hasRemoteId)
			{
				logger.LogInfo(
					$"ExchangeDatasetToServerSynchronizer: The child event has RemoteId");
				occurrence = Microsoft.Exchange.WebServices.Data.Appointment.Bind(exchangeService,
					(ItemId)localEvent.RemoteId!, ExchangeHelper.CalendarAppointmentPropertySet,
					cancellationToken);
			}
			else
			{
				logger.LogInfo(
					$"ExchangeDatasetToServerSynchronizer: The child event does not have RemoteId");
				occurrence = new Microsoft.Exchange.WebServices.Data.Appointment(exchangeService);
				newOccurrence = true;
			}
		}
		else
		{
			DateTime occurrenceOriginalStart = rootEvent.StartDateTime;
			DateTime overridenOccurrenceOriginalStart = localEvent.RecurrenceIdDateTime;
			if (!rootEvent.IsAllDay)
			{
				occurrenceOriginalStart = occurrenceOriginalStart.FromUtc(rootEvent.StartDateTimeZoneId);
				overridenOccurrenceOriginalStart =
					overridenOccurrenceOriginalStart.FromUtc(rootEvent.StartDateTimeZoneId);
			}

			// BindToOccurrence takes a 1-based occurrence index within the series held by
			// rootEvent.RemoteId.
			occurrenceNumber = occurrenceNumberCalculator.CalculateOccurrenceNumber(occurrenceOriginalStart,
				recurrence,
				overridenOccurrenceOriginalStart);

			logger.LogInfo(
				$"ExchangeDatasetToServerSynchronizer: The child event is an occurrence with index {occurrenceNumber}");

			occurrence =
				Microsoft.Exchange.WebServices.Data.Appointment.BindToOccurrence(exchangeService,
					(ItemId)rootEvent.RemoteId!,
					occurrenceNumber, ExchangeHelper.CalendarAppointmentPropertySet, cancellationToken);
		}

		// Passes the occurrence number, -1 for rootless children, so the updater can tell a
		// standalone item from an indexed occurrence.
		appointmentUpdater.Update(occurrence, localEvent, occurrenceNumber, recurrence!, rootEvent);

		// Only rootless children without RemoteId are saved as new items. Occurrences bound
		// through a root already exist and are updated even when the local child has no RemoteId.
		if (newOccurrence)
		{
			bool sendEmails = ShouldSendEmail(localEvent!);

			var folderId = new Microsoft.Exchange.WebServices.Data.FolderId(folder.RemoteId);
			occurrence.Save(folderId,
				sendEmails
					? Microsoft.Exchange.WebServices.Data.SendInvitationsMode.SendToAllAndSaveCopy
					: Microsoft.Exchange.WebServices.Data.SendInvitationsMode.SendToNone, cancellationToken);
		}
		else
		{
			occurrence.Update(Microsoft.Exchange.WebServices.Data.ConflictResolutionMode.AlwaysOverwrite,
				GetEmailFlag(localEvent), cancellationToken);
		}

		return occurrence;
	}

	/// <summary>
	/// Returns pairs only for children that synced without error, so failed children get no
	/// metadata in the result. Spooler-handled exceptions abort the whole loop.
	/// </summary>
	private List<(CalendarEvent localEvent, Microsoft.Exchange.WebServices.Data.Appointment serverAppointment)>
		SyncChildren(CalendarEvent? rootEvent, Microsoft.Exchange.WebServices.Data.Recurrence? recurrence,
			IReadOnlyList<CalendarEvent> children, Folder folder,
			CancellationToken cancellationToken)
	{
		var result = new List<(CalendarEvent localEvent, Microsoft.Exchange.WebServices.Data.Appointment serverAppointment
			)>();
		foreach (CalendarEvent overridenOccurrence in children)
		{
			try
			{
				Appointment appointment =
					SyncOverriddenOccurrence(rootEvent, recurrence, overridenOccurrence, folder, cancellationToken);
				result.Add((overridenOccurrence, appointment));
			}
			catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
			{
				throw;
			}
			catch (ServiceResponseException ex)
			{
				logger.LogError(
					$"{nameof(ExchangeDatasetToServerSynchronizer)}.{nameof(SyncOverriddenOccurrence)}: Failed to synchronize overridden occurrence {overridenOccurrence?.Summary} with RemoteId {overridenOccurrence?.RemoteId}. Exception:");
				logger.LogServiceResponseException(ex);
				telemetry.SendServiceResponseException(ex, nameof(SyncChildren));
			}
			catch (Exception ex)
			{
				logger.LogError(
					$"{nameof(ExchangeDatasetToServerSynchronizer)}.{nameof(SyncOverriddenOccurrence)}: Failed to synchronize overridden occurrence {overridenOccurrence?.Summary} with RemoteId {overridenOccurrence?.RemoteId}. Exception:",
					ex);
				telemetry.SendException(ex);
			}
		}

		return result;
	}

	/// <summary>
	/// Maps an appointment's UniqueId to ResourceAddress and its ChangeKey to ResourceVersion for
	/// the returned metadata.
	/// </summary>
	private CalendarEventResourceMetadata GetResourceMetadata(Appointment appointment)
	{
		return new CalendarEventResourceMetadata
		{
			ResourceAddress = appointment.Id.UniqueId,
			ResourceVersion = appointment.Id.ChangeKey
		};
	}

	/// <summary>
	/// Runs synchronously and wraps the outcome in a completed task. The result stays NotUpdated
	/// unless the whole try block finishes, so any swallowed exception returns NotUpdated with no
	/// metadata.
	/// </summary>
	public Task<SyncDatasetToServerResult> Synchronize(Folder folder, EventDataset dataset,
		SyncToServerOperationType operationType,
		CancellationToken cancellationToken)
	{
		if (dataset is null)
		{
			throw new ArgumentNullException(nameof(dataset));
		}

		if (folder is null)
		{
			throw new ArgumentNullException(nameof(folder));
		}

		if (folder.RemoteId is null)
		{
			throw new ArgumentNullException("folder.RemoteId");
		}

		logger.LogInfo($"{nameof(ExchangeDatasetToServerSynchronizer)}: Executed for dataset {dataset?.FirstOrDefault()?.Summary} " +
		               $"with Component ID {dataset?.ComponentIdentifier} in Folder: {dataset?.FolderId}" +
		               $" at remote ID {dataset?.Root?.RemoteId} \n" +
		               $"  OperationType: {operationType}");

		SyncDatasetToServerResult result = new SyncDatasetToServerResult
		{
			OperationResult = SyncOperationState.NotUpdated
		};

		try
		{
			Dictionary<long, CalendarEventResourceMetadata> eventMetadatas = new();

			// Create and Update share one path, and whether the root is new is decided by its
			// RemoteId rather than by the operation type.
			if (operationType is SyncToServerOperationType.Create or SyncToServerOperationType.Update)
			{
				Microsoft.Exchange.WebServices.Data.Recurrence? recurrence = null;
				// Only a recurring root gets an EWS recurrence, and a null recurrence is passed on
				// for single events and rootless datasets.
				if (dataset.Root?.RecurrenceType == EventRecurrenceType.Recurring)
				{
					recurrence = recurrenceFactory.Create(dataset.Root);
					logger.LogInfo($"ExchangeDatasetToServerSynchronizer: The root event is recurring.");
				}

				Microsoft.Exchange.WebServices.Data.Appointment? rootAppointment = null;
				List<(CalendarEvent localEvent, Microsoft.Exchange.WebServices.Data.Appointment serverEvent)> updatedOccurrences =
					new();
				// With no root, or a root not yet on the server, there is no existing series to
				// compare against, so nothing is deleted from the server here.
				if (dataset.Root is null || dataset.Root.RemoteId is null)
				{
					if (dataset.Root is not null)
					{
						rootAppointment = SyncRoot(folder, dataset.Root, recurrence, cancellationToken);
						SyncRemovedOccurrences(dataset.Root, rootAppointment, cancellationToken);
						// Writing the new UniqueId back is what lets SyncChildren bind occurrences
						// through the root's RemoteId just below.
						dataset.Root.RemoteId = rootAppointment.Id.UniqueId;
					}

					updatedOccurrences = SyncChildren(dataset.Root, recurrence, dataset.Children, folder,
						cancellationToken);
				}
				else
				{
					Microsoft.Exchange.WebServices.Data.Appointment appointment =
						Microsoft.Exchange.WebServices.Data.Appointment.Bind(exchangeService,
							new Microsoft.Exchange.WebServices.Data.ItemId(dataset.Root.RemoteId),
							ExchangeHelper.CalendarAppointmentPropertySet, cancellationToken);

					// Downloads every item of the set, then drops the master itself by reference
					// so only child occurrences remain.
					var allOccurrences = appointmentSetDownloader.Download(appointment, cancellationToken)
						.Where(x => x != appointment);

					// SyncSkip suppresses deletion of server children, while root and children are
					// still pushed.
					if (!dataset.HasSyncFlag(SyncFlag.SyncSkip))
					{
						// A server child whose UniqueId matches no local child's RemoteId is
						// treated as deleted locally.
						List<Microsoft.Exchange.WebServices.Data.Appointment> removedAppointments = allOccurrences
							.Where(c => !dataset.Children.Any(oc => c.Id.UniqueId == oc.RemoteId)).ToList();
						SyncRemovedChildren(dataset.Root, removedAppointments, cancellationToken);
					}

					rootAppointment = SyncRoot(folder, dataset.Root, recurrence, cancellationToken);
					if (rootAppointment is not null)
					{
						SyncRemovedOccurrences(dataset.Root, rootAppointment, cancellationToken);
					}
					updatedOccurrences = SyncChildren(dataset.Root, recurrence, dataset.Children, folder,
						cancellationToken);
				}

				if (rootAppointment is not null)
				{
					// The root is stored under key 0 and children under their RecurrenceId, using
					// the indexer, so a later entry with the same key replaces an earlier one.
					eventMetadatas[0] = GetResourceMetadata(rootAppointment);
				}

				foreach ((CalendarEvent localEvent, Microsoft.Exchange.WebServices.Data.Appointment serverEvent) in
				         updatedOccurrences)
				{
					eventMetadatas[localEvent.RecurrenceId] = GetResourceMetadata(serverEvent);
				}
			}
			else if (operationType is SyncToServerOperationType.Delete && dataset.RemoteId is not null)
			{
				List<CalendarEvent> removedOccurrences = [];
				// A root flagged Removed deletes the whole series through dataset.RemoteId, and
				// every event of the dataset is reported as removed.
				if (dataset.HasRoot && dataset.Root.SyncFlag.HasFlag(SyncFlag.Removed))
				{
					bool sendEmail = dataset.HasSyncFlag(SyncFlag.SendEmail);

					Microsoft.Exchange.WebServices.Data.Appointment appointment =
						Microsoft.Exchange.WebServices.Data.Appointment.Bind(exchangeService,
							new Microsoft.Exchange.WebServices.Data.ItemId(dataset.RemoteId),
							ExchangeHelper.CalendarAppointmentPropertySet, cancellationToken);

					DeleteAppointment(appointment, sendEmail, cancellationToken);
					removedOccurrences =
						new List<CalendarEvent>(dataset);
				}
				else
				{
					// Otherwise each child flagged Removed is bound and deleted by its own
					// RemoteId. Any failure here leaves the loop and ends in the outer catch with
					// NotUpdated.
					foreach (CalendarEvent overridenOccurrence in dataset.Children
						         .Where(x => x.SyncFlag.HasFlag(SyncFlag.Removed)))
					{
						Microsoft.Exchange.WebServices.Data.Appointment appointment =
							Microsoft.Exchange.WebServices.Data.Appointment.Bind(exchangeService,
								new Microsoft.Exchange.WebServices.Data.ItemId(overridenOccurrence.RemoteId),
								ExchangeHelper.CalendarAppointmentPropertySet, cancellationToken);

						bool sendEmail = dataset.HasSyncFlag(SyncFlag.SendEmail);
						DeleteAppointment(appointment, sendEmail, cancellationToken);
						removedOccurrences.Add(overridenOccurrence);
					}
				}

				// Reports the local RemoteId and RemoteVersionId because the server items no
				// longer exist. ToDictionary throws on a duplicate RecurrenceId, which the catches
				// below turn into NotUpdated.
				eventMetadatas = removedOccurrences
					.ToDictionary(x => x.RecurrenceId, x => new CalendarEventResourceMetadata
					{
						ResourceAddress = x.RemoteId,
						ResourceVersion = x.RemoteVersionId
					});
			}

			result = new SyncDatasetToServerResult
			{
				OperationResult = SyncOperationState.Success,
				EventMetadatas = eventMetadatas
			};
		}
		catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
		{
			throw;
		}
		catch (ServiceResponseException ex)
		{
			logger.LogError(
				$"{nameof(ExchangeDatasetToServerSynchronizer)}.{nameof(Synchronize)}: Failed to synchronize dataset {dataset?.FirstOrDefault()?.Summary} with RemoteId {dataset?.RemoteId}. Exception:");
			logger.LogServiceResponseException(ex);
			telemetry.SendServiceResponseException(ex, nameof(Synchronize));
		}
		catch (Exception ex)
		{
			logger.LogError(
				$"{nameof(ExchangeDatasetToServerSynchronizer)}.{nameof(Synchronize)}: Failed to synchronize dataset {dataset?.FirstOrDefault()?.Summary} with RemoteId {dataset?.RemoteId}. Exception:",
				ex);
			telemetry.SendException(ex);
		}

		return Task.FromResult(result);
	}

	/// <summary>
	/// Without sendEmail the appointment is simply hard-deleted, even when another account
	/// organizes it. The organizer address is compared ignoring case.
	/// </summary>
	private void DeleteAppointment(Microsoft.Exchange.WebServices.Data.Appointment appointment, bool sendEmail,
		CancellationToken cancellationToken)
	{
		if (sendEmail && !string.Equals(appointment.Organizer.Address, accountEmailAddress,
			    StringComparison.OrdinalIgnoreCase))
		{
			// Case 1 - Someone is inviting us. We should not try to cancel the appointment.
			// Instead, we should decline and send a message that we are declining the meeting.
			try
			{
				SendDeclineMessage(appointment, cancellationToken);
			}
			catch (ServiceResponseException ex) when (ex.ErrorCode == ServiceError.ErrorCalendarIsOrganizerForDecline)
			{
				appointment.Delete(DeleteMode.HardDelete,
					sendEmail
						? SendCancellationsMode.SendToAllAndSaveCopy
						: SendCancellationsMode.SendToNone, cancellationToken);
			}
		}
		else
		{
			// Case 2 - We really want to cancel the meeting. As an organizer.
			appointment.Delete(DeleteMode.HardDelete,
				sendEmail
					? SendCancellationsMode.SendToAllAndSaveCopy
					: SendCancellationsMode.SendToNone, cancellationToken);
		}
	}

	/// <summary>
	/// Builds a decline response for the meeting and sends it, keeping a copy in the sender's
	/// mailbox.
	/// </summary>
	private void SendDeclineMessage(Microsoft.Exchange.WebServices.Data.Appointment appointment,
		CancellationToken cancellationToken)
	{
		AcceptDeclineMessage message = appointment.CreateDeclineMessage();
		message.SendAndSaveCopy(cancellationToken);
	}
}
