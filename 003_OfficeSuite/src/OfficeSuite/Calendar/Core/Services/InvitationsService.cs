/*
 * Applies incoming iCalendar meeting messages (requests, replies and cancellations) to the stored
 * event datasets in each eligible folder, and builds the email data for outgoing calendar mail. A
 * request is grouped by UID, checked against the stored copy's organizer, then written through an
 * insert that falls back to an update. When auto-respond is on, the request is instead first
 * checked for conflicts in the default folder, and accept or decline replies are built. After each
 * change, the service calls the overridable OnInvitationProcessed hook and starts a
 * client-to-server sync. The email builders walk a crystallized change state and produce request,
 * cancel or reply messages depending on whether the account is the organizer or an attendee.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Core.Configuration;
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.Services.Data.InboxToClient;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Storage.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Calendar.Core.Services
{
	/// <summary>
	/// Each public entry point reads datasets through EventDatasetProvider and resolves folders
	/// through Folders. Writes go through EventDatasetService, and every email is built by
	/// EmailDataProvider.
	/// </summary>
	public class InvitationsService : IInvitationsService
	{
		/// <summary>
		/// Used only by the auto-respond path to find conflicts and to create exception events for
		/// conflicting occurrences.
		/// </summary>
		private readonly IDatasetRecurrenceService datasetRecurrenceService;

		/// <summary>
		/// Supplies the auto-respond switch, the maximum conflicts passed to the conflict search,
		/// and the accept comment.
		/// </summary>
		private readonly ICalendarSettings calendarSettings;

		/// <summary>
		/// Read only when building a counter proposal: it decides how a missing occurrence is
		/// created and how its recurrence id is converted.
		/// </summary>
		private readonly ICalendarAccountSettings accountSettings;

		/// <summary>
		/// Turns raw iCalendar components into an EventDataset bound to a folder, optionally
		/// carrying a stored version identifier and remote id.
		/// </summary>
		private readonly IEventDatasetAdapterFactory eventDatasetAdapterFactory;

		/// <summary>
		/// All dependencies are stored as given, and none is checked here. A null dependency
		/// surfaces only when the member that uses it runs.
		/// </summary>
		public InvitationsService(ILogger logger, IDatasetProvider eventDatasetProvider, IInboxDatasetService eventDatasetService, IEmailDataProvider emailDataProvider,
		                          IFolderDataService folderDataService, IAccountEmailAddressService accountEmailAddressService, ICalendarCommandsExecutor commandsExecutor,
		                          IEventDatasetAdapterFactory eventDatasetAdapterFactory, IDatasetRecurrenceService datasetRecurrenceService, ICalendarSettings calendarSettings,
		                          ICalendarAccountSettings accountSettings)
		{
			this.EventDatasetProvider = eventDatasetProvider;
			this.EmailDataProvider = emailDataProvider;
			this.Folders = folderDataService;
			this.Logger = logger;
			this.AccountEmailAddressService = accountEmailAddressService;
			this.EventDatasetService = eventDatasetService;
			this.CommandsExecutor = commandsExecutor;

			this.eventDatasetAdapterFactory = eventDatasetAdapterFactory;
			this.datasetRecurrenceService = datasetRecurrenceService;
			this.calendarSettings = calendarSettings;
			this.accountSettings = accountSettings;
		}

		protected IDatasetProvider EventDatasetProvider { get; }

		protected IEmailDataProvider EmailDataProvider { get; }

		protected IFolderDataService Folders { get; }

		protected IAccountEmailAddressService AccountEmailAddressService { get; }

		protected ILogger Logger { get; }

		protected IInboxDatasetService EventDatasetService { get; }

		/// <summary>
		/// The only dependency property with a setter, so a derived type can replace the executor
		/// that RunSynchronization uses.
		/// </summary>
		protected ICalendarCommandsExecutor CommandsExecutor { get; set; }

		/// <summary>
		/// Bumps LocalVersion by one on every event in the dataset and on each of its reminders and
		/// attendees. An event at version 3 with two attendees at 1 ends at 4, with both attendees
		/// at 2.
		/// </summary>
		protected void IncrementLocalVersion(EventDataset dataset) =>
			dataset.ForEach(e =>
			{
				e.LocalVersion++;
				e.Reminders.ForEach(r => r.LocalVersion++);
				e.Attendees.ForEach(a => a.LocalVersion++);
			});

		/// <summary>
		/// Returns true when the stored dataset exists but is empty. Otherwise it returns true when
		/// any stored event's organizer matches the organizer of the first incoming event. The
		/// incoming organizer is null when the adapted dataset has no events, and the match then
		/// depends on OrganizerEmailEquals.
		/// </summary>
		private bool ValidateOrganizer(EventDataset localDataset, EventDataset adapter)
		{
			String adapterOrganizer = adapter.Events.Select(e => e.GetOrganizerEmail()).FirstOrDefault();

			return (localDataset != null && !localDataset.Any()) || localDataset.Any(e => e.OrganizerEmailEquals(adapterOrganizer));
		}

		/// <summary>
		/// Returns a fresh result untouched when the component id is null or empty, or when the
		/// organizer check fails. Only the auto-respond and storage branches below fill in
		/// AutoResponses or OperationSucceeded.
		/// </summary>
		private ProcessInvitationResult TryProcessRequestInvitationInternal(IEnumerable<Ical.Net.CalendarComponents.CalendarEvent> events, string componentId, Folder folder)
		{
			ProcessInvitationResult processInvitationResult = new ProcessInvitationResult();

			if (!String.IsNullOrEmpty(componentId))
			{
				// The stored copy's VersionIdentifier and RemoteId are passed into the adapter, so
				// the incoming data is written against the existing record's identity.
				var localDataset = EventDatasetProvider.GetByComponentIdAndFolder(componentId, folder.Id);
				var remoteDataset = eventDatasetAdapterFactory.CreateAdapter(events, localDataset.VersionIdentifier, localDataset.RemoteId, folder.Id);

				this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}: Validating organizer");
				if (ValidateOrganizer(localDataset, remoteDataset))
				{
					this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}: invitation with summary {remoteDataset.Events.FirstOrDefault()?.Summary} and component id {componentId} in folder {folder.Name}");

					if (remoteDataset.HasRoot)
					{
						this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}: invitation has root");
					}
					else
					{
						this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}: invitation is rootless");
					}

					// Recurrence ids are collected only for the two log messages that follow.
					var recurrenceChildrenIds = remoteDataset.Children.Select(x => x.RecurrenceId).ToList();
					if (recurrenceChildrenIds.Count == 0)
					{
						this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}: invitation does not have any children");
					}
					else
					{
						this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}: invitation has {recurrenceChildrenIds.Count} children with recurrence ids: {string.Join(", ", recurrenceChildrenIds)}");
					}

					// With auto-respond on, storage happens only on the accepting branch. The
					// declining branch builds a reply but never writes the invitation.
					if (this.calendarSettings.AutoRespondToInvitations)
					{
						this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}: AutoRespondToInvitations is active");

						// Conflicts are looked for among the datasets of the default folder,
						// whichever folder the invitation is being processed in.
						Folder defaultFolder = Folders.GetDefaultFolder();
						if (defaultFolder != null)
						{
							var allLocalDatasets = EventDatasetProvider.GetByFolderId(defaultFolder.Id);
							List<EventConflict> allConflicts;
							// The configured maximum is handed to the conflict search. Its boolean
							// result alone chooses between the accept-with-exceptions branch and
							// the decline-everything branch, and allConflicts is used by both.
							bool hasConflict = datasetRecurrenceService.TryGetConflicts(remoteDataset, allLocalDatasets, this.calendarSettings.AutoRespondToInvitationsAcceptMaxConflicts, out allConflicts);

							if (hasConflict)
							{
								this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}: found conflicts");

								List<EmailData> conflictsEmailDatas = new List<EmailData>();
								// For each conflict, a declined reply is built for just that
								// occurrence, and the occurrence's ticks are added to the root's
								// deleted occurrences. The decline email is skipped when the
								// exception cannot be created or the current account is not a root
								// attendee. The deleted-occurrence step runs in every case.
								foreach (var conflict in allConflicts)
								{
									// create exceptions for each recurrence that has conflicts
									CalendarEvent exception;
									if (datasetRecurrenceService.TryCreateException(remoteDataset, conflict.ReservationRequestDate.Ticks, out exception))
									{
										this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}: Created exception with recurrenceId {conflict.ReservationRequestDate.Ticks}");

										string attendeeEmail = this.AccountEmailAddressService.GetCurrentAccountEmailAddress();
										// The account's attendee entry on the root is copied onto
										// the exception, so the single-event reply has an attendee
										// whose status GenerateEmailData can set.
										CalendarAttendee attendee = remoteDataset.Root.Attendees.FirstOrDefault(a => a.EmailEquals(attendeeEmail));

										if (attendee != null)
										{
											CalendarAttendee conflictAttendee = new CalendarAttendee();
											attendee.CopyTo(conflictAttendee);
											exception.Attendees.Add(conflictAttendee);

											EventDataset dataset = new EventDataset(new List<CalendarEvent>() { exception });

											var conflictEmailData = GenerateEmailData(
												dataset,
													ParticipationStatus.Declined,
													GetDeclineReason(conflict));

											conflictsEmailDatas.Add(conflictEmailData);
										}
										else
										{
											Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}: Could not find attendee with email {attendeeEmail}");
										}
									}
									else
									{
										Logger.LogError($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}: AutoRespond; TryCreateException() returned false for dataset {remoteDataset.ComponentIdentifier} and RecurrenceId {conflict.ReservationRequestDate.Ticks}!");
									}

									// add the decision to delete the occurrence
									var ocurrences = (SingleColumnLongCollection)remoteDataset.Root.DeletedOcurrences;
									ocurrences.Add(conflict.ReservationRequestDate.Ticks);
									if (ocurrences.Count > 0)
									{
										remoteDataset.Root.DeletedOcurrences = ocurrences.SerializedValue;
									}
									else
									{
										remoteDataset.Root.DeletedOcurrences = null;
									}
								}

								// GenerateEmailData marks the account's attendee as Accepted and
								// sets the comment on remoteDataset itself. The dataset saved
								// below therefore carries that status and comment. With two
								// conflicts, the comment ends with the sentence counting two
								// declined occurrences.
								EmailData mainEmailData = GenerateEmailData(
									remoteDataset,
									ParticipationStatus.Accepted,
									GetAcceptReason(allConflicts.ToArray()));

								// The main accept reply is added before the per-occurrence
								// declines, so it is always first in AutoResponses.
								processInvitationResult.AutoResponses.Add(mainEmailData);
								processInvitationResult.AutoResponses.AddRange(conflictsEmailDatas);

								processInvitationResult.OperationSucceeded = UpdateDatasetInDatabase(remoteDataset);
							}
							else
							{
								// Nothing is written to the database here. OperationSucceeded is
								// true only because the decline reply was built.
								EmailData mainEmailData = GenerateEmailData(
									remoteDataset,
									ParticipationStatus.Declined,
									GetDeclineReason(allConflicts.ToArray()));

								processInvitationResult.AutoResponses.Add(mainEmailData);
								processInvitationResult.OperationSucceeded = true;
							}
						}
						else
						{
							// Without a default folder, no reply is built and nothing is stored,
							// so the result keeps its initial values.
							this.Logger.LogError($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}: AutoRespond; Folders.GetDefaultFolder() returned NULL!");
						}
					}
					else
					{
						// With auto-respond off, the invitation is only stored, and AutoResponses
						// stays as created.
						processInvitationResult.OperationSucceeded = UpdateDatasetInDatabase(remoteDataset);
					}
				}
			}

			return processInvitationResult;
		}

		/// <summary>
		/// Groups the incoming components by UID; each group is one mail invitation, made of a root
		/// plus any exceptions. Each group is processed in every matching folder. For each group
		/// the result from the last folder processed is kept; the groups' AutoResponses are
		/// combined, and OperationSucceeded is true only when every group succeeded.
		/// </summary>
		public ProcessInvitationResult ProcessRequestInvitation(IEnumerable<Ical.Net.CalendarComponents.CalendarEvent> events)
		{
			this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessRequestInvitation)}: Processing request invitation");

			ProcessInvitationResult res = new ProcessInvitationResult();
			bool firstGroup = true;

			// Components that share a UID form one invitation: the master plus its exceptions.
			// Each group is handled independently below.
			var invitationsEventGroup = events.GroupBy(e => e.Uid).ToList();
			foreach (var eventGroup in invitationsEventGroup) // these groups are actual mail invitations
			{
				ProcessInvitationResult groupRes = new ProcessInvitationResult();
				// A stored copy is eligible when its folder still resolves, and either the folder
				// belongs to the current principal or every event in the copy has an empty
				// organizer address.
				var datasetFolderPairs = EventDatasetProvider.GetByComponentId(eventGroup.Key)
				                                             .Select(dataset => new { Dataset = dataset, Folder = this.Folders.GetFolder(dataset.FolderId) })
				                                             .Where(x => x.Folder != null)
				                                             .Where(x => x.Folder.IsCurrentPrincipal || (x.Dataset.All(e => String.IsNullOrEmpty(e.OrganizerAddress))))
				                                             .ToList();

				if (datasetFolderPairs != null && datasetFolderPairs.Any()) // also checks if empty
				{
					this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessRequestInvitation)}: found folder pairs");

					foreach (var p in datasetFolderPairs)
					{
						this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessRequestInvitation)}: Processing folder pair in folder: {p.Folder.Name}. RemoteId: {p.Folder.RemoteId}");
						// Every eligible folder is written to, even though groupRes is overwritten
						// on each pass.
						groupRes = this.TryProcessRequestInvitationInternal(eventGroup, eventGroup.Key, p.Folder);
					}
				}
				else // we don't have folder pair, that means we are creating the dataset in the database
				{
					this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessRequestInvitation)}: no folder pairs were found, using default folder");

					// With no eligible stored copy, the group is created in the default folder. If
					// that is null too, groupRes remains an empty new result.
					var f = Folders.GetDefaultFolder();
					if (f != null)
					{
						groupRes = this.TryProcessRequestInvitationInternal(eventGroup, eventGroup.Key, f);
					}
				}

				// The first group's result object is adopted as-is, and later groups append their
				// replies to its list. A later failure turns OperationSucceeded false for good.
				// With no groups at all, the initial empty result is returned.
				if (firstGroup)
				{
					res = groupRes;
					firstGroup = false;
				}
				else
				{
					res.AutoResponses.AddRange(groupRes.AutoResponses);
					res.OperationSucceeded = res.OperationSucceeded && groupRes.OperationSucceeded;
				}
			}

			return res;
		}

		/// <summary>
		/// Attempts an insert first and falls back to an update only when the insert reports false.
		/// Neither call sends email, and only the insert asks for reminder calculation and an
		/// event. The processed hook fires whatever the outcome, while sync starts only on success.
		/// </summary>
		private bool UpdateDatasetInDatabase(EventDataset invitationDataset)
		{
			bool rc = false;

			this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}.{nameof(UpdateDatasetInDatabase)}: Inserting dataset in database");

			bool insertResult = EventDatasetService.Insert(invitationDataset, new InsertOptions()
			{
				SendEmailOptions = SendEmailOptions.DontSend,
				CalculateReminders = true,
				RaiseEvent = true
			});

			rc = insertResult;

			if (!insertResult)
			{
				this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}.{nameof(UpdateDatasetInDatabase)}: Updating dataset in database (insert failed)");
				rc = EventDatasetService.Update(invitationDataset, new UpdateOptions()
				{
					SendEmailOptions = SendEmailOptions.DontSend
				});
			}

			this.OnInvitationProcessed(invitationDataset.ComponentIdentifier, invitationDataset.FolderId);

			if (rc)
				this.RunSynchronization();

			this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(TryProcessRequestInvitationInternal)}.{nameof(UpdateDatasetInDatabase)}: Result is {rc}");

			return rc;
		}

		public void ProcessReplyInvitation(IEnumerable<Ical.Net.CalendarComponents.CalendarEvent> events, String sender)
		{
			this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessReplyInvitation)}: Processing reply invitation");

			// Both a null and an empty sender throw ArgumentNullException, because the sender is
			// the only key used to find the replying attendee.
			if (String.IsNullOrEmpty(sender))
			{
				throw new ArgumentNullException(nameof(sender));
			}

			if (events == null)
			{
				throw new ArgumentNullException(nameof(events));
			}

			// An empty collection only logs here. It then reaches the "no entries" branch below,
			// because the event lookup yields null.
			if (!events.Any())
			{
				this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessReplyInvitation)}: Attempted to process collection with zero events");
			}

			this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessReplyInvitation)}: Received REPLY invitation from {sender}");

			// Prefers the one component without a RecurrenceId and falls back to the first
			// component. SingleOrDefault throws InvalidOperationException if more than one
			// component lacks a RecurrenceId.
			var e = events.SingleOrDefault(c => c.RecurrenceId == null) ?? events.FirstOrDefault();
			if (e != null)
			{
				// Unlike requests and cancels, the only filter here is that the folder still
				// resolves. The organizer address is not considered.
				var datasetFolderPair = EventDatasetProvider.GetByComponentId(e.Uid) // there could be datasets from shared folder and normal folder
					.Select(d => (d, Folders.GetFolder(d.FolderId)))
					.Where(f => f.Item2 != null)
					.ToList();

				// If any copy lives in a current-principal folder, all other copies are dropped.
				// Otherwise the reply is applied to every resolved copy.
				if (datasetFolderPair.Any(f => f.Item2.IsCurrentPrincipal))
				{
					this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessReplyInvitation)}: Dataset is NOT in a shared folder, therefore this REPLY will be applied only to events found in non-shared folders.");
					datasetFolderPair = datasetFolderPair.Where(f => f.Item2.IsCurrentPrincipal).ToList();
				}
				else
				{
					this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessReplyInvitation)}: Dataset is in a shared folder, therefore this REPLY will be applied only to events found in shared folders.");
				}

				foreach (var pair in datasetFolderPair)
				{
					this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessReplyInvitation)}: Processing REPLY from {sender} for dataset with Component Identifier {pair.Item1.ComponentIdentifier} in folder {pair.Item2.Name} (IsDefault = {pair.Item2.DefaultCalendar})");

					// A new adapter is built for each folder with no version identifier or remote
					// id, because only its attendee data and component identifier are read.
					var dataset = this.eventDatasetAdapterFactory.CreateAdapter(events, null, null, pair.Item2.Id);

					this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessReplyInvitation)}: Processing REPLY CalNet Component Identifier: {dataset.ComponentIdentifier}");

					this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessReplyInvitation)}: Processing REPLY searching for attendee {sender}");

					// Takes the first attendee matching the sender across all events in the reply.
					// Its participation status is the one stored.
					var attendee = dataset
					               .SelectMany(e => e.Attendees)
					               .Where(a => a.EmailEquals(sender))
					               .FirstOrDefault();

					if (attendee != null)
					{
						this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessReplyInvitation)}: Attendee found {attendee.GetEmail()}");
						// The recurrence id comes from the component chosen above, so a reply with
						// a master applies at the master's recurrence id. Hook and sync then run
						// once per updated folder.
						this.EventDatasetService.UpdateAttendeeStatus(dataset.ComponentIdentifier, dataset.FolderId, recurrenceId: e.GetRecurrenceId(), sender, attendee.ParticipationStatusEnum);

						this.OnInvitationProcessed(dataset.ComponentIdentifier, dataset.FolderId);
						this.RunSynchronization();
					}
					else
					{
						this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessReplyInvitation)}: Could not find attendee with email {sender}");
					}
				}
			}
			else
			{
				Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessReplyInvitation)}: invitation contains no entries");
			}
		}

		public EmailData CreateDeclineCounter(Ical.Net.CalendarComponents.CalendarEvent iCalEvent, string comment, string proposerEmail, string proposerDisplayName, string accountEmail)
		{
			// Pure pass-through. Building the decline-counter email is left entirely to the email
			// data provider.
			return this.EmailDataProvider.CreateDeclineCounter(iCalEvent, comment, proposerEmail, proposerDisplayName, accountEmail);
		}

		/// <summary>
		/// Removes a cancelled meeting from each eligible copy. A recurrence id of zero on the
		/// first adapted event deletes the whole dataset; otherwise each listed occurrence is
		/// deleted. A null events collection throws.
		/// </summary>
		public void ProcessCancelInvitation(IEnumerable<Ical.Net.CalendarComponents.CalendarEvent> events)
		{
			if (events == null)
				throw new ArgumentNullException(nameof(events));

			this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessCancelInvitation)}: Processing cancel invitation.");

			var e = events.SingleOrDefault(c => c.RecurrenceId == null) ?? events.FirstOrDefault();

			if (e != null)
			{
				// The same eligibility filter as for requests. The query is deferred, so folders
				// are resolved as the loop runs.
				var datasetFolderPairs = EventDatasetProvider.GetByComponentId(e.Uid)
				                                             .Select(dataset => new { Dataset = dataset, Folder = this.Folders.GetFolder(dataset.FolderId) })
				                                             .Where(x => x.Folder != null)
				                                             .Where(x => x.Folder.IsCurrentPrincipal || (x.Dataset.All(e => String.IsNullOrEmpty(e.OrganizerAddress))));

				foreach (var datasetFolderPair in datasetFolderPairs)
				{
					this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessCancelInvitation)}: Processing pair with folder {datasetFolderPair.Folder.Name}.");

					// The cancellation is re-adapted for each folder so that its component
					// identifier and folder id match that copy.
					var dataset = eventDatasetAdapterFactory.CreateAdapter(events, null, null, datasetFolderPair.Folder.Id);
					this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessCancelInvitation)}: ComponentId {dataset.ComponentIdentifier} Summary {dataset?.FirstOrDefault()?.Summary}.");

					this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessCancelInvitation)}: Validating organizer.");
					if (ValidateOrganizer(datasetFolderPair.Dataset, dataset))
					{
						// Only the first adapted event decides between deleting the whole dataset
						// and deleting occurrences. First throws if the adapter produced no
						// events.
						long recurrenceId = dataset.Events.First().RecurrenceId;
						this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessCancelInvitation)}: RecurrenceId is {recurrenceId}");

						if (recurrenceId == 0)
						{
							if (datasetFolderPair.Dataset != null)
							{
								this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessCancelInvitation)}: Deleting dataset");
								var isDeleted = this.EventDatasetService.Delete(datasetFolderPair.Dataset, new OfficeSuite.Calendar.Core.Sync.Services.Data.Options.DeleteOptions()
								{
									SendEmailOptions = SendEmailOptions.DontSend,
									RaiseEvent = true
								});

								if (isDeleted)
									this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessCancelInvitation)}: Dataset deleted successfully");
								else
									this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessCancelInvitation)}: Dataset was not deleted!");
							}
							else
							{
								this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessCancelInvitation)}: datasetFolderPair.Dataset is NULL!");
							}
						}
						else
						{
							this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessCancelInvitation)}: Deleting occurrence");
							// Each distinct recurrence id is deleted once. A cancel carrying ids
							// 100, 100 and 200 triggers two deletions, keyed by the chosen
							// component's UID and this folder's id.
							foreach (long occurrenceId in dataset.Events.Select(ev => ev.RecurrenceId).Distinct())
								this.EventDatasetService.DeleteOccurrence(e.Uid, datasetFolderPair.Folder.Id, occurrenceId);
						}

						// Runs after any organizer-validated cancel, even when the delete reported
						// failure or the stored dataset was null.
						this.OnInvitationProcessed(dataset.ComponentIdentifier, dataset.FolderId);
						this.RunSynchronization();
					}
				}
			}
			else
			{
				this.Logger.LogInfo($"{nameof(InvitationsService)}.{nameof(ProcessCancelInvitation)}: Cancel invitations contains no events.");
			}
		}

		/// <summary>
		/// Empty by default. Derived types can react after a request is stored, after a reply
		/// updates an attendee, and after a cancel is applied.
		/// </summary>
		protected virtual void OnInvitationProcessed(string componentId, ulong folderId)
		{
		}

		private void RunSynchronization()
		{
			// The sync task is not awaited. Forget receives the logger, and the calling method
			// returns before synchronization completes.
			this.CommandsExecutor.SyncClientToServerAsync()
			    .Forget(Logger);
		}

		/// <summary>
		/// Uses the stored event whose RecurrenceId matches. If there is none, an occurrence is
		/// created only when the dataset has a root. A missing dataset, or a missing occurrence in
		/// a rootless dataset, logs a warning and returns null.
		/// </summary>
		public EmailData CreateCounterProposalEmailData(string componentIdentifier, ulong folderId, long newStartTime, long newEndTime, long recurrenceId)
		{
			EmailData result = null;
			var dataset = EventDatasetProvider.GetByComponentIdAndFolder(componentIdentifier, folderId);

			if (dataset != null)
			{
				var eventToProcess = dataset.FirstOrDefault(e => e.RecurrenceId == recurrenceId);

				if (eventToProcess == null)
				{
					if (dataset.HasRoot)
					{
						// The account setting decides whether the generated occurrence shares the
						// root's remote id.
						eventToProcess = dataset.CreateOccurrence(recurrenceId, this.accountSettings.RecurrenceChildrenHasSameRemoteIdAsRoot);
					}
					else
					{
						Logger.LogWarn($"Generating proposal email failed for recurrence id {recurrenceId}, because the event with component identifier {componentIdentifier} and folder Id {folderId} had no such occurrence and the event is not recurrcing");
					}
				}

				if (eventToProcess != null)
				{
					// The account setting controls whether the recurrence id is converted to a
					// zoned time in the proposal.
					result = this.EmailDataProvider.CreateCounterEmailData(eventToProcess, newStartTime, newEndTime, recurrenceId, this.accountSettings.ProposeNewTimeConvertRecurrenceIdToZonedTime);
				}
			}
			else
			{
				Logger.LogWarn($"Generating proposal email failed, because there was no event with component identifier {componentIdentifier} and folder id {folderId}");
			}

			return result;
		}

		public IEnumerable<EmailData> CreateCancelInvitationEmailData(EventDataset eventDataset)
		{
			return this.EmailDataProvider.CreateCancelEmailData(eventDataset);
		}

		public EmailData CreateRequestInvitationEmailData(EventDataset eventDataset)
		{
			// The second argument is false here, the position GetNewAttendeesEmail uses for its
			// isUpdate flag.
			return this.EmailDataProvider.CreateRequestEmailData(eventDataset, false);
		}

		/// <summary>
		/// Generates removed attendee email
		/// </summary>
		/// <param name="calendarEvent">Contains attendee who got removed from invitation</param>
		/// <param name="attendee">Attendee which got removed from the event.</param>
		/// <param name="organizerAddress">Organizer email address</param>
		/// <param name="organizerDisplayName">Organizer display name</param>
		/// <returns>Cancellation email for attendee</returns>
		private EmailData GetRemovedAttendeeEmail(CalendarEvent calendarEvent, CalendarAttendee attendee, string organizerAddress, string organizerDisplayName)
		{
			// The single event is wrapped in a one-event dataset, because the provider builds
			// cancel mail from datasets.
			EventDataset dataset = new EventDataset(new List<CalendarEvent>() { calendarEvent });
			return this.EmailDataProvider.CreateCancelEmailData(dataset, attendee, organizerAddress, organizerDisplayName);
		}

		/// <summary>
		/// Generates email for removed non repeating event
		/// </summary>
		/// <param name="calendarEvent">Non repeating event that produces cancel invite emails</param>
		/// <returns>Email that is sent to all attendees that are not organizer</returns>
		private EmailData GetRemovedChildEventEmail(CalendarEvent calendarEvent)
		{
			EventDataset dataset = new EventDataset(new List<CalendarEvent>() { calendarEvent });
			var emailDatas = this.EmailDataProvider.CreateCancelEmailData(dataset);
			// The provider returns a collection for the one event, and only its first entry is
			// kept. The result is null if that collection is empty.
			return emailDatas.FirstOrDefault();
		}

		/// <summary>
		/// Generates email about update.
		/// </summary>
		/// <param name="calendarEvent">The event which has been updated.</param>
		/// <param name="isUpdate">Indicates whether or not this is new event or an update of an existing one.</param>
		/// <returns>Email message with new event info.</returns>
		private EmailData GetNewAttendeesEmail(CalendarEvent calendarEvent, bool isUpdate = false)
		{
			EventDataset datasetWithRemovedEvent = new EventDataset(new List<CalendarEvent>() { calendarEvent });
			return this.EmailDataProvider.CreateRequestEmailData(datasetWithRemovedEvent, isUpdate);
		}

		/// <summary>
		/// Generates child event new attendees email and removed attendees email
		/// </summary>
		/// <param name="calendarEvent">Calendar event that contains new attendees</param>
		/// <param name="nonRemovedRootAttendees">List of non removed root attendees </param>
		/// <param name="organizerAddress">Account email address inside calendar event</param>
		/// <param name="organizerDisplayName">Account display name inside calendar event</param>
		/// <param name="isUpdate">Indicated whether this is update or insert operation</param>
		/// <returns>Email data collection of new attendee email and removed attendees emails</returns>
		private List<EmailData> GetNewChildEventEmails(
			CalendarEvent calendarEvent,
			List<CalendarAttendee> nonRemovedRootAttendees,
			string organizerAddress,
			string organizerDisplayName,
			bool isUpdate = false)
		{
			// Returns a request for the new child event, followed by one cancel for each root
			// attendee who is missing from the child.
			List<EmailData> result = new List<EmailData>();

			EventDataset datasetWithNewEvent = new EventDataset(new List<CalendarEvent>() { calendarEvent });
			var newChildEmailData = this.EmailDataProvider.CreateRequestEmailData(datasetWithNewEvent, isUpdate);
			result.Add(newChildEmailData);

			if (nonRemovedRootAttendees.Count > 0)
			{
				// Matching here uses exact string equality on GetEmail values, not EmailEquals.
				// With root attendees a, b and c and child attendees a and b, only c gets a
				// cancel.
				List<String> nonRemovedAttendeeEmails = this.GetAttendeesWithoutOrganizer(calendarEvent).Select(nra => nra.GetEmail()).ToList();

				foreach (CalendarAttendee attendee in nonRemovedRootAttendees.Where(a => !nonRemovedAttendeeEmails.Contains(a.GetEmail())).ToList())
				{
					EmailData removedAttendeeEmail = GetRemovedAttendeeEmail(calendarEvent, attendee, organizerAddress, organizerDisplayName);
					result.Add(removedAttendeeEmail);
				}
			}

			return result;
		}

		/// <summary>
		/// Generate organizer event emails
		/// </summary>
		/// <param name="eventCrystallizedState">Crystallized state for a specific CalendarEvent</param>
		/// <param name="isUpdate">Indicates whether or not this is a new event or an update of an existing one.</param>
		/// <returns>List with event emails.</returns>
		private List<EmailData> GetOrganizerEventEmails(CalendarEventCrystallizedState eventCrystallizedState, bool isUpdate = false)
		{
			// Sends one cancel for each removed attendee, then at most one request or update. That
			// request goes out only when something changed and at least one non-organizer attendee
			// remains.
			List<EmailData> emailsResult = new List<EmailData>();

			// Removed attendees:
			List<CalendarAttendee> removedAttendees = eventCrystallizedState.Removed.ToList();
			foreach (CalendarAttendee att in removedAttendees)
			{
				EmailData cancelEmailDatum = this.GetRemovedAttendeeEmail(eventCrystallizedState.Event, att, eventCrystallizedState.OrganizerAddress, eventCrystallizedState.OrganizerDisplayName);
				emailsResult.Add(cancelEmailDatum);
			}

			// New or Updated attendees:            
			IReadOnlyList<CalendarAttendee> newAttendees = eventCrystallizedState.New;
			IReadOnlyList<CalendarAttendee> updatedAttendees = eventCrystallizedState.Updated;

			// HasChanges alone is enough to consider sending, even when no attendee was added,
			// updated or removed.
			if (newAttendees.Count > 0 || updatedAttendees.Count > 0 || removedAttendees.Count > 0 || eventCrystallizedState.HasChanges)
			{
				List<CalendarAttendee> nonRemovedAttendees = this.GetNonRemovedAttendees(eventCrystallizedState);
				if (nonRemovedAttendees.Count > 0)
				{
					EmailData attendeesEmail = this.GetNewAttendeesEmail(eventCrystallizedState.Event, isUpdate);
					emailsResult.Add(attendeesEmail);
				}
			}

			return emailsResult;
		}

		/// <summary>
		/// For a given CalendarEventCrystallizedState, we generate email(s) for the event and all its
		/// attendees: created, updated, or cancelled * if this is for an organizer * or the updated response otherwise.
		/// </summary>
		/// <param name="eventCrystallizedState">A CalendarEvent class</param>        
		/// <param name="accountEmail">Account email</param>
		/// <param name="isUpdate">Indicates whether or not this is a new event or an update of an existing one.</param>
		/// <returns>A list of emails for a given event: (empty, created, updated, cancelled, or response)</returns>
		private List<EmailData> GetEventEmails(CalendarEventCrystallizedState eventCrystallizedState, string accountEmail, bool isUpdate = false)
		{
			// A null account email yields an empty list. Otherwise the event's organizer is
			// overwritten from the state before any email is built, and that change persists on
			// the event object.
			List<EmailData> emailsResult = new List<EmailData>();
			if (accountEmail != null)
			{
				eventCrystallizedState.Event.SetOrganizerEmail(eventCrystallizedState.OrganizerAddress, eventCrystallizedState.OrganizerDisplayName);
				// merge new and updated attendees into one list:            
				IEnumerable<CalendarAttendee> activeAttendees = eventCrystallizedState.New.Union(eventCrystallizedState.Updated);

				// if I am the organizer
				if (accountEmail.Equals(eventCrystallizedState.OrganizerAddress, StringComparison.InvariantCultureIgnoreCase))
				{
					List<EmailData> organizerEmails = GetOrganizerEventEmails(eventCrystallizedState, isUpdate);
					emailsResult.AddRange(organizerEmails);
				}
				// or I am an attendee
				else if (activeAttendees.Any(a => a.EmailEquals(accountEmail)))
				{
					EventDataset dataset = new EventDataset(new List<CalendarEvent>() { eventCrystallizedState.Event });
					var reply = this.EmailDataProvider.CreateReplyEmailData(dataset, accountEmail);
					emailsResult.Add(reply);
				}
			}

			return emailsResult;
		}

		private EmailData GetAttendeeEventEmails(CalendarEventCrystallizedState eventCrystallizedState, string accountEmail)
		{
			// Same steps as the attendee branch of GetEventEmails, but with no null or membership
			// check on the account email.
			eventCrystallizedState.Event.SetOrganizerEmail(eventCrystallizedState.OrganizerAddress, eventCrystallizedState.OrganizerDisplayName);
			EventDataset dataset = new EventDataset(new List<CalendarEvent>() { eventCrystallizedState.Event });
			var reply = this.EmailDataProvider.CreateReplyEmailData(dataset, accountEmail);
			return reply;
		}

		/// <summary>
		/// Creates email data that has to be sent to all attendees that has changes in event invitation
		/// </summary>
		/// <param name="crystallizedState">Set of attendees that have changes in event invitation</param>
		/// <returns>Email data collection that has to be sent to attendees that have changes in event invitation</returns>
		public IEnumerable<EmailData> CreateUpdateInvitationEmailData(DatasetCrystallizedState crystallizedState)
		{
			// Emails are appended in a fixed order: new children, removed children, updated
			// children, removed occurrences, then the root.
			string accountEmail = this.AccountEmailAddressService.GetCurrentAccountEmailAddress();

			List<EmailData> emails = new List<EmailData>();

			// for each new child event, construct the email with all non-removed attendees, and one email for each
			// removed invitee
			foreach (CalendarEventCrystallizedState newChildEvent in crystallizedState.New)
			{
				// The root's non-removed attendees are recomputed for every new child. This is the
				// baseline for deciding who receives a cancel for that child.
				List<CalendarAttendee> nonRemovedAttendees = this.GetNonRemovedAttendees(crystallizedState.Root);
				List<EmailData> newChildEmails = GetNewChildEventEmails(newChildEvent.Event, nonRemovedAttendees, newChildEvent.OrganizerAddress, newChildEvent.OrganizerDisplayName, true);
				emails.AddRange(newChildEmails);
			}

			// for each child event removed, generate cancel invite
			foreach (CalendarEventCrystallizedState removedChildEvent in crystallizedState.Removed)
			{
				EmailData newChildEmail = GetRemovedChildEventEmail(removedChildEvent.Event);
				emails.Add(newChildEmail);
			}

			// for each updated child event, generate all the usual emails
			foreach (CalendarEventCrystallizedState updatedChildEvent in crystallizedState.Updated)
			{
				List<EmailData> updatedChildEmails = this.GetEventEmails(updatedChildEvent, accountEmail, true);
				emails.AddRange(updatedChildEmails);
			}

			// for each removed occurrence, generate a cancel occurrence email
			foreach (long removedOccurrence in crystallizedState.RemovedOccurrences)
			{
				// Each removed occurrence is cancelled against the root event, identified by its
				// occurrence id.
				var cancelOccurrenceEmail = this.EmailDataProvider.CreateCancelOccurrenceEmailData(crystallizedState.Root.Event, removedOccurrence);
				emails.Add(cancelOccurrenceEmail);
			}

			// The root's own emails come last and are built as updates.
			if (crystallizedState.HasRoot)
			{
				List<EmailData> rootEmails = GetEventEmails(crystallizedState.Root, accountEmail, true);
				emails.AddRange(rootEmails);
			}

			return emails;
		}

		private List<CalendarAttendee> GetNonRemovedAttendees(CalendarEventCrystallizedState crystallizedState)
		{
			this.AccountEmailAddressService.GetCurrentAccountEmailAddress();
			// Starts from the event's attendees minus the organizer. It then drops any attendee
			// matching a removed one by EmailEquals.
			List<CalendarAttendee> attendees = this.GetAttendeesWithoutOrganizer(crystallizedState.Event);

			List<CalendarAttendee> removedAttendees = crystallizedState.Removed.ToList();

			return attendees
				.Where(a => !removedAttendees.Any(ra => ra.EmailEquals(a.GetEmail())))
				.ToList();
		}

		private List<CalendarAttendee> GetAttendeesWithoutOrganizer(CalendarEvent calendarEvent)
		{
			// The organizer email is read from the event for each attendee, and every attendee
			// matching it is excluded.
			return calendarEvent.Attendees
				.Where(a => !a.EmailEquals(calendarEvent.GetOrganizerEmail()))
				.ToList();
		}

		private string GetAcceptReason(params EventConflict[] conflicts)
		{
			// 1400 is only the starting capacity. The builder grows past it for long comments.
			StringBuilder sb = new StringBuilder(1400);
			sb.Append(this.calendarSettings.AutoRespondToInvitationsAcceptComment);
			// If we have conflicts we add a break before we add the conflicting events information so it looks cleaner.
			if (conflicts.Any())
			{
				sb.Append("<br/>");

				if (conflicts.Length == 1)
				{
					EventConflict conflict = conflicts.First();
					sb.Append($"However there was a conflicting occurrence at {conflict.ReservationRequestDateLocalTime} which was declined.");
				}
				else
				{
					sb.Append($"However there were {conflicts.Length} conflicting occurrences in your reservation which were declined.");
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Static and internal, so it can be called without an instance. Organizer address,
		/// organizer email and summary come from the first event of each conflicting dataset and
		/// are HTML-encoded before being placed into the HTML.
		/// </summary>
		internal static string GetDeclineReason(params EventConflict[] conflicts)
		{
			StringBuilder sb = new StringBuilder(1400);

			// Exactly one conflict gives two sentences joined by a line break: who holds the slot,
			// then which request was declined. Any other count gives an introductory line followed
			// by one list item per conflict.
			if (conflicts.Length == 1)
			{
				EventConflict conflict = conflicts.First();

				sb.Append($"The meeting room is already reserved at {conflict.ConflictingReservationDateLocalTime}{(conflict.IsConflictingReservationAllDay ? " (All Day)" : string.Empty)} by <a href=\"{WebUtility.HtmlEncode(conflict.ConflictingDataset.FirstOrDefault()?.OrganizerAddress)}\">{WebUtility.HtmlEncode(conflict.ConflictingDataset.FirstOrDefault()?.GetOrganizerEmail())}</a> for the meeting \"{WebUtility.HtmlEncode(conflict.ConflictingDataset.FirstOrDefault()?.Summary)}\".");
				sb.Append("<br/>");
				sb.Append($"Your reservation request for the occurrence at {conflict.ReservationRequestDateLocalTime}{(conflict.IsReservationRequestAllDay ? " (All Day)" : string.Empty)} has been declined.");
			}
			else
			{
				sb.Append($"Your reservation request has been declined, because there were at least {conflicts.Length} conflicting reservations at the requested time: <br/>");
				sb.Append("<ul>");
				foreach (EventConflict conflict in conflicts)
				{
					sb.Append("<li>");
					sb.Append($"Reserved at {conflict.ConflictingReservationDateLocalTime}{(conflict.IsConflictingReservationAllDay ? " (All Day)" : string.Empty)} by <a href=\"{WebUtility.HtmlEncode(conflict.ConflictingDataset.FirstOrDefault()?.OrganizerAddress)}\">{WebUtility.HtmlEncode(conflict.ConflictingDataset.FirstOrDefault()?.GetOrganizerEmail())}</a> for the meeting \"{WebUtility.HtmlEncode(conflict.ConflictingDataset.FirstOrDefault()?.Summary)}\". Your reservation request was {conflict.ReservationRequestDateLocalTime}{(conflict.IsReservationRequestAllDay ? " (All Day)" : string.Empty)}.");
					sb.Append("</li>");
				}
				sb.Append("</ul>");
			}

			return sb.ToString();
		}

		private EmailData GenerateEmailData(EventDataset dataset, ParticipationStatus participationStatus, String comment)
		{
			// The current account address both selects the attendee to update and names the sender
			// of the reply.
			String attendeeEmail = AccountEmailAddressService.GetCurrentAccountEmailAddress();

			// I'm not sure, but I believe this will always be one event for email organizer.
			// But just to be safe I go over all of them.
			foreach (var ev in dataset)
			{
				// Sets status and comment on the dataset's own events, so callers' datasets carry
				// the change afterwards. Events where the account is not an attendee are left
				// unchanged.
				var attendee = ev.Attendees.FirstOrDefault(a => a.EmailEquals(attendeeEmail));

				if (attendee != null)
				{
					attendee.ParticipationStatusEnum = participationStatus;
					ev.Comment = comment;
				}
			}

			return EmailDataProvider.CreateReplyEmailData(dataset, attendeeEmail);
		}
	}
}
