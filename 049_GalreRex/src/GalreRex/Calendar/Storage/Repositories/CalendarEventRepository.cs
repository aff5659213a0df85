/*
 * Stores calendar events in the CalendarEvent table and keeps their attendee and reminder rows in
 * step through two child repositories. The constructor registers named prepared queries, and the
 * finder methods either run those queries or build ad hoc ones inside Read. Insert and Update save
 * the event rows in a transaction and then push child collection changes. Materialization reloads
 * the children for each event, and cache preparation strips them off. GetOccurrenceInfos runs a
 * hand-written SQL query that expands recurring events and turns each event's first row into an
 * OccurrenceInfo. The column index map, CreateItem, CreateMap, GetValue and
 * AddToModificationGroups all describe one fixed column order, so they must change together.
 */
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using System.Collections;
using System.Data;
using Account = OfficeSuite.Organizer.Common.Data.Account;
using EventTransparency = OfficeSuite.Organizer.Common.EventTransparency;

namespace OfficeSuite.Calendar.Storage.Repositories;

/// <summary>
/// Specialises DataRepository for CalendarEventColumn through the overrides below. The table name
/// given to the attribute is the same one TableName returns.
/// </summary>
[AutoGenerateRepository("CalendarEvent")]
public class CalendarEventRepository
	: DataRepository<CalendarEvent, CalendarEventColumn>, ICalendarEventRepository
{
	/// <summary>
	/// Account value passed into every OccurrenceInfo that GetOccurrenceInfos builds.
	/// </summary>
	private readonly Account account;
	/// <summary>
	/// Attendee repository, used to load children for each event, to insert new attendees and to
	/// apply merged collection changes.
	/// </summary>
	private readonly CalendarAttendeeRepository calendarAttendees;
	/// <summary>
	/// Reminder repository, used the same way as the attendee repository for reminder rows.
	/// </summary>
	private readonly CalendarReminderRepository calendarReminders;
	/// <summary>
	/// Gives the current account's email address. GetOccurrenceInfos calls it twice: once to embed
	/// the address in the SQL attendee join and once for the organizer comparison.
	/// </summary>
	private readonly IAccountEmailAddressService accountEmailAddressService;

	/// <summary>
	/// Kept as a field because GetByFolderIdAndNotSyncFlag passes this query's Columns to the
	/// reader, and that column set depends on the cache mode chosen in the constructor.
	/// </summary>
	private readonly Query<CalendarEventColumn> getByFolderIdAndNotSyncFlagQuery;

	/// <summary>
	/// Backing field for the lazily built ColumnToIndexMap. It stays null until the property is
	/// first read.
	/// </summary>
	private Dictionary<CalendarEventColumn, int>? columnToIndexMap;

	public CalendarEventRepository(
		DataContext dataContext, 
		Account account,
		CalendarAttendeeRepository calendarAttendees,
		CalendarReminderRepository calendarReminders,
		IAccountEmailAddressService accountEmailAddressService,
		DataRepositoryOptions options = DataRepositoryOptions.CacheValues | DataRepositoryOptions.AllowCaching)
		: base(dataContext, options)
	{
		this.account = account;
		this.calendarAttendees = calendarAttendees;
		this.calendarReminders = calendarReminders;
		this.accountEmailAddressService = accountEmailAddressService;

		// Registers the five prepared commands whose column lists do not depend on whether caching
		// is enabled.
		CreatePrepareCommands();

		var queryBuilder = new QueryBuilder<CalendarEventColumn>();
		// With caching enabled this query selects only the Id column; otherwise it selects every
		// column. GetByFolderIdAndNotSyncFlag hands this same list to the reader, so the two stay
		// consistent.
		IReadOnlyList<CalendarEventColumn> columns = CacheEnabled ? new[] { IdColumn } : AllFields;

		// Matches events in one folder whose SyncFlag ANDed with a caller mask is 0 and whose
		// RemoteId is not null. Parameters bind in the order folderId, then mask. Example with
		// mask 6: SyncFlag 1 matches (1 & 6 = 0), while SyncFlag 2 does not (2 & 6 = 2).
		getByFolderIdAndNotSyncFlagQuery = queryBuilder
			.Select(columns)
			.Where(CalendarEventColumn.FolderId, MatchOperator.Equals, SqlParameter.Next)
			.And().WhereBitwise(CalendarEventColumn.SyncFlag, BitwiseOperator.And, SqlParameter.Next, MatchOperator.Equals, 0)
			.And().Where(CalendarEventColumn.RemoteId, MatchOperator.NotEquals, null)
			.Build();

		// GetByFolderIdAndNotSyncFlag looks the command up by this exact string, so the two names
		// must stay identical.
		AddPreparedCommand("GetByFolderIdAndNotSyncFlag", getByFolderIdAndNotSyncFlagQuery);
	}

	/// <summary>
	/// Each SqlParameter.Next takes the next parameter position. The argument arrays in the finder
	/// methods must therefore list their values in the same order as these Where clauses, and each
	/// name string must match the one used when the command is executed.
	/// </summary>
	private void CreatePrepareCommands()
	{
		var findByComponentIdAndFolderQuery = new QueryBuilder<CalendarEventColumn>()
			.Select(SelectPreparedCommandFields)
			.Where(CalendarEventColumn.ComponentIdentifier, MatchOperator.Equals, SqlParameter.Next)
			.And().Where(CalendarEventColumn.FolderId, MatchOperator.Equals, SqlParameter.Next)
			.Build();
		AddPreparedCommand("FindEventsByComponentIdAndFolder", findByComponentIdAndFolderQuery);

		var findByComponentIdAndFolderAndRecurrenceIdQuery = new QueryBuilder<CalendarEventColumn>()
			.Select(SelectPreparedCommandFields)
			.Where(CalendarEventColumn.ComponentIdentifier, MatchOperator.Equals, SqlParameter.Next)
			.And().Where(CalendarEventColumn.FolderId, MatchOperator.Equals, SqlParameter.Next)
			.And().Where(CalendarEventColumn.RecurrenceId, MatchOperator.Equals, SqlParameter.Next)
			.Build();
		AddPreparedCommand("FindEventsByComponentIdAndFolderAndRecurrenceId", findByComponentIdAndFolderAndRecurrenceIdQuery);

		var findByComponentIdAndRecurrenceIdQuery = new QueryBuilder<CalendarEventColumn>()
			.Select(SelectPreparedCommandFields)
			.Where(CalendarEventColumn.ComponentIdentifier, MatchOperator.Equals, SqlParameter.Next)
			.And().Where(CalendarEventColumn.RecurrenceId, MatchOperator.Equals, SqlParameter.Next)
			.Build();
		AddPreparedCommand("FindEventsByComponentIdAndRecurrenceId", findByComponentIdAndRecurrenceIdQuery);

		// Matches any row sharing at least one bit with the mask (SyncFlag & mask > 0). For
		// example, mask 3 matches SyncFlag 2 but not SyncFlag 4.
		var findBySyncFlagQuery = new QueryBuilder<CalendarEventColumn>()
			.Select(SelectPreparedCommandFields)
			.WhereBitwise(CalendarEventColumn.SyncFlag, BitwiseOperator.And, SqlParameter.Next, MatchOperator.GreaterThan, 0)
			.Build();
		AddPreparedCommand("FindEventsBySyncFlag", findBySyncFlagQuery);

		// Reads only ComponentIdentifier for one folder. Rows whose SyncFlag has the bit with
		// value 4 set are skipped; that constant is written into the query and is not a parameter.
		var componentIdsByFolderIdQuery = new QueryBuilder<CalendarEventColumn>()
			.Select([CalendarEventColumn.ComponentIdentifier])
			.Where(CalendarEventColumn.FolderId, MatchOperator.Equals, SqlParameter.Next)
			.And().WhereBitwise(CalendarEventColumn.SyncFlag, BitwiseOperator.And, 4, MatchOperator.Equals, 0)
			.Build();
		AddPreparedCommand("GetComponentIdsByFolderId", componentIdsByFolderIdQuery);

		// Reads identifier and RemoteVersionId pairs for one folder. Rows whose SyncFlag has the
		// bit with value 1 set are skipped.
		var componentIdVersionIdMapByFolderIdQuery = new QueryBuilder<CalendarEventColumn>()
			.Select([CalendarEventColumn.ComponentIdentifier, CalendarEventColumn.RemoteVersionId])
			.Where(CalendarEventColumn.FolderId, MatchOperator.Equals, SqlParameter.Next)
			.And().WhereBitwise(CalendarEventColumn.SyncFlag, BitwiseOperator.And, 1, MatchOperator.Equals, 0)
			.Build();
		AddPreparedCommand("GetComponentIdVersionIdMapByFolderId", componentIdVersionIdMapByFolderIdQuery);
	}

	/// <summary>
	/// Returns a list because several rows may share one identifier within a folder. The array
	/// order componentId, folderId follows the Where order of the prepared command.
	/// </summary>
	public IReadOnlyList<CalendarEvent> FindEventsByComponentIdAndFolder(string componentId, ulong folderId)
	{
		return Read(ce =>
			ExecuteReadPreparedCommand("FindEventsByComponentIdAndFolder", ce, [componentId, folderId])
		);
	}

	/// <summary>
	/// Same lookup narrowed to a single RecurrenceId. The three values bind in the order
	/// identifier, folder, recurrence id.
	/// </summary>
	public IReadOnlyList<CalendarEvent> FindEventsByComponentIdAndFolderAndRecurrenceId(
		string componentId, 
		ulong folderId, 
		long recurrenceId)
	{
		return Read(ce =>
			ExecuteReadPreparedCommand("FindEventsByComponentIdAndFolderAndRecurrenceId", ce, [componentId, folderId, recurrenceId])
		);
	}

	/// <summary>
	/// Searches across all folders, not within one.
	/// </summary>
	public IReadOnlyList<CalendarEvent> FindEventsByComponentIdAndRecurrenceId(string componentId, long recurrenceId)
	{
		return Read(ce => 
			ExecuteReadPreparedCommand("FindEventsByComponentIdAndRecurrenceId", ce, [componentId, recurrenceId])
			);
	}

	/// <summary>
	/// The query is rebuilt on every call because the IN list length varies with the input.
	/// folderId and the identifiers go through the builder rather than as prepared parameters, so
	/// an empty parameter array is passed. The same column list drives both the SELECT and the
	/// reader. componentIds is enumerated once, by ToList.
	/// </summary>
	private IReadOnlyList<CalendarEvent> FindEventsByComponentIdsAndFolderIdInternal(IEnumerable<string> componentIds, ulong folderId, IReadOnlyList<CalendarEventColumn> columns)
	{
		return Read(executionContext =>
		{
			var queryBuilder = new QueryBuilder<CalendarEventColumn>();

			var query = queryBuilder
				.Select(columns)
				.Where(CalendarEventColumn.FolderId, MatchOperator.Equals, folderId)
				.And().WhereIn(CalendarEventColumn.ComponentIdentifier, componentIds.ToList())
				.Build();

			using var command = CreateCommand(executionContext, query);
			return ExecuteReadCommand(command, executionContext, [], columns);
		});
	}

	/// <summary>
	/// Loads every column for the matching events.
	/// </summary>
	public IReadOnlyList<CalendarEvent> FindEventsByComponentIdsAndFolderId(IEnumerable<string> componentIds, ulong folderId)
	{
		return FindEventsByComponentIdsAndFolderIdInternal(componentIds, folderId, AllFields);
	}

	/// <summary>
	/// Lighter read that loads only the six identifying and sync columns. The remaining properties
	/// of the returned events are not read from the table.
	/// </summary>
	public IReadOnlyList<CalendarEvent> FindEventSyncMetadataByComponentIdsAndFolderId(IEnumerable<string> componentIds, ulong folderId)
	{
		return FindEventsByComponentIdsAndFolderIdInternal(
			componentIds,
			folderId,
			[
				CalendarEventColumn.Id,
				CalendarEventColumn.FolderId,
				CalendarEventColumn.ComponentIdentifier,
				CalendarEventColumn.RemoteId,
				CalendarEventColumn.SyncFlag,
				CalendarEventColumn.RecurrenceId
			]
		);
	}

	/// <summary>
	/// The enum is cast to int so it can bind as the mask for the bitwise test.
	/// </summary>
	public IReadOnlyList<CalendarEvent> FindEventsBySyncFlag(Organizer.Common.Enums.SyncFlag flag)
	{
		return Read(executionContext =>
			ExecuteReadPreparedCommand("FindEventsBySyncFlag", executionContext, [(int)flag])
		);
	}

	/// <summary>
	/// Get a hashset with the component ids for a particular folder
	/// </summary>
	/// <param name="folderId">The folder id to return the component IDs for</param>
	/// <returns>The hashset of component IDs for the folder.</returns>
	public HashSet<string> GetComponentIdsByFolderId(ulong folderId)
	{
		return Read(executionContext =>
		{
			// The set collapses an identifier that appears on several rows into a single entry.
			var componentIds = new HashSet<string>();
			var dataCommand = GetPreparedCommand(executionContext, "GetComponentIdsByFolderId");
			dataCommand.SetParameter(0, folderId);
			using var dataReader = executionContext.ExecuteReader(dataCommand);

			while (dataReader.Read())
			{
				// A NULL identifier is stored as a null entry, and any number of NULL rows still
				// give just one null in the set.
				componentIds.Add(dataReader.IsDBNull(0) ? null! : dataReader.GetString(0));
			}

			return componentIds;
		});
	}

	/// <summary>
	/// Get a hash with a key of the component IDs, and a value of the version ID
	/// for the events in the folder.
	/// </summary>
	/// <param name="folderId">The folder id to return the component IDs and version IDs for</param>
	/// <returns>The dictionary with a component ID key and a version ID value</returns>
	public IReadOnlyDictionary<string, string?> GetComponentIdVersionIdMapByFolderId(ulong folderId)
	{
		return Read(executionContext =>
		{
			var componentVersionIdDictionary = new Dictionary<string, string?>();
			var dataCommand = GetPreparedCommand(executionContext, "GetComponentIdVersionIdMapByFolderId");
			dataCommand.SetParameter(0, folderId);
			using var dataReader = executionContext.ExecuteReader(dataCommand);

			while (dataReader.Read())
			{
				// A row without a component identifier cannot be used as a key and is skipped.
				if (dataReader.IsDBNull(0))
				{
					continue;
				}

				var componentId = dataReader.GetString(0);
				// A NULL version becomes a null value, so the key is kept even without a version.
				var versionId = dataReader.IsDBNull(1) ? null : dataReader.GetString(1);
				// The indexer overwrites earlier values. Rows ("a","v1") then ("a","v2") leave "a"
				// mapped to "v2", following reader order.
				componentVersionIdDictionary[componentId] = versionId;
			}

			return componentVersionIdDictionary;
		});
	}

	/// <summary>
	/// Returns one OccurrenceInfo per event that overlaps the window. Events with either time zone
	/// id set are tested against startTicks to endTicks; events with both ids NULL use the all-day
	/// pair instead. A non-recurring event passes when StartDate &lt; end and start &lt; EndDate,
	/// or when it has zero length exactly at the window start. With a window of 10–20: event 5–12
	/// is in, event 20–25 is out, and event 10–10 is in. A recurring event needs StartDate &lt;
	/// end, Until equal to 0 or after start, and a non-null GETOCCURRENCES result.
	/// </summary>
	public IReadOnlyList<OccurrenceInfo> GetOccurrenceInfos(long startTicks, long endTicks, long allDayEventStartTicks, long allDayEventEndTicks, bool loadFromAllFolders)
	{
		// This text is appended to the Folder join condition. When loadFromAllFolders is false,
		// unchecked folders therefore drop out of the inner join instead of being filtered in
		// WHERE.
		var queryExtraWhereClause = loadFromAllFolders ? string.Empty : "AND [f].[IsChecked] = TRUE";
		// The tick values are inlined as numeric literals, and the account address is inlined as a
		// quoted literal with each ' doubled. IsReadOnly is FALSE only when the folder passes
		// every bit test on Local/UserPrivileges, ResourceTypes, Components and FolderFlags.
		// FilterStart and FilterEnd are select aliases reused in WHERE. Events and joined
		// attendees whose SyncFlag has bit 4 set are excluded. The attendee join keeps rows with a
		// NULL address or the account's mailto: address.
		var query =
			$$"""
			SELECT [app].[Id], [RecurrenceId], [StartDate], [EndDate], [StartDateTimeZoneId], [EndDateTimeZoneId], [Summary], [Location], [RecurrenceType], [OrganizerDisplayName], [OrganizerAddress], [FolderId], [Transparency],
			    [EventStatus], [x].[ParticipationStatus], [x].[Role], [f].[Color], [c_1].[AttendeesCount] > 0 AS [IsMeeting], [ComponentIdentifier],
			    CASE
			        WHEN (([f].[Local] = TRUE OR ([f].[UserPrivileges] & 4) > 0)
			            AND ([f].[ResourceTypes] & 2) > 0
			            AND ([f].[ResourceTypes] & 8) = 0
			            AND ([f].[ResourceTypes] & 4) = 0
			            AND ([f].[Components] & 1) > 0
			            AND ([f].[FolderFlags] & 2) = 0
			            AND ([f].[FolderFlags] & 4) = 0
			            )
			        THEN FALSE
			        ELSE TRUE
			    END AS IsReadOnly,
			CASE
			    WHEN [RecurrenceType] = 1 THEN (SELECT GETOCCURRENCES(
			        [StartDate],
			        [EndDate],
			        [StartDateTimeZoneId],
			        [EndDateTimeZoneId],
			        [Frequency],
			        [ByDay],
			        [WeekStart],
			        [ByMonthDay],
			        [ByMonth],
			        [RecurrenceInterval],
			        [Until],
			        [RecurrenceCount],
			        [DeletedOcurrences],
			        [OverridenRecurrenceIds],
			        CASE 
			            WHEN (StartDateTimeZoneId IS NULL AND EndDateTimeZoneId IS NULL)
			            THEN {{allDayEventStartTicks}}
			            ELSE {{startTicks}}
			        END,
			        CASE 
			            WHEN (StartDateTimeZoneId IS NULL AND EndDateTimeZoneId IS NULL)
			            THEN {{allDayEventEndTicks}}
			            ELSE {{endTicks}}
			        END
			    ))
			    ELSE NULL
			    END AS Occurrences,
			    CASE 
			        WHEN (StartDateTimeZoneId IS NULL AND EndDateTimeZoneId IS NULL)
			        THEN {{allDayEventStartTicks}}
			        ELSE {{startTicks}}
			    END AS FilterStart,
			
			    CASE 
			        WHEN (StartDateTimeZoneId IS NULL AND EndDateTimeZoneId IS NULL)
			        THEN {{allDayEventEndTicks}}
			        ELSE {{endTicks}}
			    END AS FilterEnd
			    FROM [CalendarEvent] AS [app]
			    INNER JOIN [Folder] [f] ON [f].[Id] = [app].[FolderId] {{queryExtraWhereClause}}
			    INNER JOIN [CalendarEventCache] [c_1] ON [app].[Id] = [c_1].[Id]
			    LEFT JOIN [CalendarAttendee] [x] ON [x].[EventId] = [app].[Id] AND ([x].[SyncFlag] & 4) = 0 AND ([x].[Address] IS NULL OR [x].[Address] = 'mailto:{{accountEmailAddressService.GetCurrentAccountEmailAddress()?.Replace("'", "''")}}')
			WHERE ([app].[SyncFlag] & 4) = 0 AND (
			    ([RecurrenceType] <> 1 AND [StartDate] < [FilterEnd] AND ([FilterStart] < [EndDate] OR ([StartDate] = [EndDate] AND [FilterStart] = [EndDate]))) 
			OR ([RecurrenceType] = 1 AND [StartDate] < [FilterEnd]
			    AND (
			        [Until] = 0 
			        OR 
			        [Until] > [FilterStart]
			    )
			    AND [Occurrences] IS NOT NULL
			));
			""";

		// May be null, in which case the organizer comparison below never matches.
		var accountEmailAddress = accountEmailAddressService.GetCurrentAccountEmailAddress();

		return Read(executionContext =>
		{
			var occurrenceInfos = new List<OccurrenceInfo>();
			// Holds the ids already emitted. The first row read for an event is the one used, so
			// which attendee's status is shown depends on row order.
			var calendarEventIds = new HashSet<ulong>();

			using var dataCommand = CreateCommand(executionContext, query, 2);
			using var dataReader = executionContext.ExecuteReader(dataCommand);

			while (dataReader.Read())
			{
				// Ordinals follow the SELECT list: 0 Id through 19 IsReadOnly, then 20
				// Occurrences. Reordering the SELECT list means shifting every index here.
				var calendarEventId = (ulong)dataReader.GetInt64(0);

				// An event might have multiple attendees. If so, we will multiple rows.
				// Out of these rows, we only want one occurrence for the event. This
				// is a performance optimización that we have implemented with an HashSet
				// to avoid doing a group by + Min query in SQL
				if (!calendarEventIds.Contains(calendarEventId))
				{
					var recurrenceId = dataReader.GetInt64(1);
					var startDateUtcTicks = dataReader.GetInt64(2);
					var endDateUtcTicks = dataReader.GetInt64(3);
					var startDateTimeZoneId = dataReader.IsDBNull(4) ? null : dataReader.GetString(4);
					var endDateTimeZoneId = dataReader.IsDBNull(5) ? null : dataReader.GetString(5);
					var summary = dataReader.IsDBNull(6) ? null : dataReader.GetString(6);
					var location = dataReader.IsDBNull(7) ? null : dataReader.GetString(7);
					var recurrenceType = (EventRecurrenceType)dataReader.GetInt32(8);
					var organizerDisplayName = dataReader.IsDBNull(9) ? null : dataReader.GetString(9);
					var organizerAddress = dataReader.IsDBNull(10) ? null : dataReader.GetString(10);
					var folderId = (ulong)dataReader.GetInt64(11);
					// Transparency and EventStatus are read as 64-bit values and then cast to
					// their enums.
					var transparency = (EventTransparency)dataReader.GetInt64(12);
					var eventStatus = (ParticipationStatus)dataReader.GetInt64(13);
					var participationStatusString = dataReader.IsDBNull(14) ? null : dataReader.GetString(14);
					ParticipationStatusLight? participationStatus = null;

					// A status is built only when an attendee row matched. With no match, the LEFT
					// JOIN yields NULL and participationStatus stays null. The role is read only
					// in this case, and the description text is mapped through FromDescription.
					if (!string.IsNullOrEmpty(participationStatusString))
					{
						var participationRole = dataReader.IsDBNull(15) ? null : dataReader.GetString(15);
						participationStatus = EnumHelper.FromDescription<ParticipationStatus>(participationStatusString)
							.ToParticipationStatusLight(participationRole);
					}

					var color = dataReader.IsDBNull(16) ? null : dataReader.GetString(16);
					// Computed in SQL as AttendeesCount > 0 from the CalendarEventCache join.
					var isMeeting = dataReader.GetBoolean(17);
					var attendee = dataReader.IsDBNull(18) ? null : dataReader.GetString(18);
					// Starts from the folder result. The organizer check below can only raise it
					// to true, never lower it.
					var isReadOnlyFolder = dataReader.GetBoolean(19);

					// Events organized by someone other than the current account are read-only.
					if (!isReadOnlyFolder)
					{
						// A null or empty organizer address leaves the folder result unchanged.
						if (!string.IsNullOrEmpty(organizerAddress))
						{
							// Organizer addresses may come through as "mailto:test@example.com"
							if (!string.Equals(accountEmailAddress, organizerAddress?.ToLowerInvariant().Replace("mailto:", string.Empty), StringComparison.InvariantCultureIgnoreCase))
							{
								isReadOnlyFolder = true;
							}
						}
					}

					// Column 20 is the Occurrences value from GETOCCURRENCES. The CASE makes it
					// NULL for non-recurring events, which leaves the sequence empty. A value of
					// "100|250" yields 100 and 250.
					var deletedDatesRaw = dataReader.IsDBNull(20) ? null : dataReader.GetString(20);
					var deletedDates = Enumerable.Empty<long>();
					if (deletedDatesRaw != null)
					{
						// Select is deferred, so long.Parse runs only when the sequence is
						// enumerated. A non-numeric piece throws at that point, not here.
						deletedDates = deletedDatesRaw.Split('|').Select(x => long.Parse(x));
					}

					// The stored start and end ticks are wrapped as UTC DateTime values.
					var occurrenceInfo = new OccurrenceInfo(
						account,
						calendarEventId,
						folderId,
						recurrenceId,
						new DateTime(startDateUtcTicks, DateTimeKind.Utc),
						new DateTime(endDateUtcTicks, DateTimeKind.Utc),
						startDateTimeZoneId,
						endDateTimeZoneId,
						summary,
						location,
						recurrenceType,
						organizerDisplayName,
						organizerAddress,
						isReadOnlyFolder,
						transparency,
						eventStatus,
						participationStatus,
						color,
						isMeeting,
						attendee,
						deletedDates
					);

					occurrenceInfos.Add(occurrenceInfo);
					// The id is recorded after the add, so any later rows for the same event are
					// skipped.
					calendarEventIds.Add(calendarEventId);
				}
			}

			return occurrenceInfos;
		});
	}
	
	/// <summary>
	/// The cached object has Attendees and Reminders set to null, so child rows are not kept in the
	/// cache. OnItemsMaterialized loads them again from their repositories.
	/// </summary>
	protected override object PrepareItemForCache(CalendarEvent item)
	{
		var itemNoChildCollections = (CalendarEvent)base.PrepareItemForCache(item);
		itemNoChildCollections.Attendees = null;
		itemNoChildCollections.Reminders = null;
		return itemNoChildCollections;
	}

	/// <summary>
	/// Links unsaved children to the event, snapshots the collection's state, and then clears its
	/// removed list. The snapshot is taken before clearing, so the removals it records are kept
	/// while the collection itself stops carrying them.
	/// </summary>
	private CollectionState<TEntity> CreateCollectionState<TEntity>(ulong eventId, IDataCollection<TEntity> collection) 
		where TEntity : DataItem, IHasEventId
	{
		// Only items with Id 0 get the event id. Stored items keep their existing link.
		foreach (var item in collection.Where(x => x.Id == 0))
		{
			item.EventId = eventId;
		}

		var collectionState = collection.GetCollectionState();
		collection.ClearRemovedItems();
		return collectionState;
	}

	/// <summary>
	/// Merges the child states of all events into one state per child type and applies each one
	/// once. Every event must have non-null Attendees and Reminders that implement IDataCollection;
	/// otherwise the cast or the Where call throws.
	/// </summary>
	private void UpdateEntityChildItems(IReadOnlyList<CalendarEvent> items)
	{
		var attendeeCollectionState = new CollectionState<CalendarAttendee>();
		var reminderCollectionState = new CollectionState<CalendarReminder>();

		for (var i = 0; i < items.Count; i++)
		{
			var attendeeState = CreateCollectionState(items[i].Id, (IDataCollection<CalendarAttendee>)items[i].Attendees!);
			attendeeCollectionState.Merge(attendeeState);

			var reminderState = CreateCollectionState(items[i].Id, (IDataCollection<CalendarReminder>)items[i].Reminders!);
			reminderCollectionState.Merge(reminderState);
		}

		calendarAttendees.ApplyCollectionState(attendeeCollectionState);
		calendarReminders.ApplyCollectionState(reminderCollectionState);
	}

	/// <summary>
	/// If anything throws before Commit, the using disposes the transaction uncommitted.
	/// base.Insert runs first, so each Id read by UpdateEntityChildItems is the value after the
	/// base insert.
	/// </summary>
	public override void Insert(IReadOnlyList<CalendarEvent> items)
	{
		using var transaction = BeginTransaction();
		base.Insert(items);
		UpdateEntityChildItems(items);
		transaction.Commit();
	}

	/// <summary>
	/// Event rows and their child changes share one transaction, in the same sequence as Insert.
	/// </summary>
	public override void Update(IReadOnlyList<CalendarEvent> items)
	{
		using var transaction = BeginTransaction();
		base.Update(items);
		UpdateEntityChildItems(items);
		transaction.Commit();
	}
	
	/// <summary>
	/// Built ad hoc because the IN list length varies. A row matches if it shares any bit with the
	/// flag or if its Id is in the list; a row meeting both conditions still appears once because
	/// this is a single SELECT. Ids are boxed for WhereIn. Only six sync columns are read.
	/// </summary>
	public IReadOnlyList<CalendarEvent> FindEventsBySyncFlagOrEventIds(Organizer.Common.Enums.SyncFlag flag, IEnumerable<ulong> eventIds)
	{
		return Read(executionContext =>
		{
			var query = new QueryBuilder<CalendarEventColumn>()
				.Select([
					CalendarEventColumn.Id,
					CalendarEventColumn.FolderId,
					CalendarEventColumn.ComponentIdentifier,
					CalendarEventColumn.RemoteId,
					CalendarEventColumn.SyncFlag,
					CalendarEventColumn.RecurrenceId])
				.WhereBitwise(CalendarEventColumn.SyncFlag, BitwiseOperator.And, (int)flag, MatchOperator.NotEquals, 0)
				.Or()
				.WhereIn(CalendarEventColumn.Id, eventIds.Select(x => (object)x).ToList())
				.Build();

			using var command = CreateCommand(executionContext, query);
			return ExecuteReadCommand(command, executionContext, [], query.Columns);
		});
	}

	/// <summary>
	/// Values bind as folderId, then mask, in SqlParameter.Next order. The query's own Columns are
	/// passed because its select list depends on the cache mode.
	/// </summary>
	public IReadOnlyList<CalendarEvent> GetByFolderIdAndNotSyncFlag(ulong folderId, Organizer.Common.Enums.SyncFlag notSyncFlag)
	{
		return Read(executionContext => 
			ExecuteReadPreparedCommand("GetByFolderIdAndNotSyncFlag", executionContext, [folderId, (int)notSyncFlag], getByFolderIdAndNotSyncFlagQuery.Columns)
		);
	}

	/// <summary>
	/// For each added event, inserts its attendees and reminders with EventId set to the event's
	/// Id. A child whose Id or EventId is already non-zero throws, which stops the remaining
	/// inserts. A null collection is skipped. An empty collection still calls Insert, with an empty
	/// list.
	/// </summary>
	protected override void OnAddedItemsInTransaction(IReadOnlyList<CalendarEvent> items)
	{
		for (var i = 0; i < items.Count; i++)
		{
			var item = items[i];
			
			if (item.Attendees != null)
			{
				var itemsToInsert = new List<CalendarAttendee>();
				foreach (var attendee in item.Attendees)
				{
					if (attendee.Id != 0 || attendee.EventId != 0)
					{
						throw new InvalidOperationException("Cannot insert item with Id != 0");
					}

					// Links the child to its parent before it is queued for insert.
					attendee.EventId = item.Id;
					itemsToInsert.Add(attendee);
				}

				calendarAttendees.Insert(itemsToInsert);
			}

			if (item.Reminders != null)
			{
				var itemsToInsert = new List<CalendarReminder>();
				foreach (var reminder in item.Reminders)
				{
					if (reminder.Id != 0 || reminder.EventId != 0)
					{
						throw new InvalidOperationException("Cannot insert item with Id != 0");
					}

					reminder.EventId = item.Id;
					itemsToInsert.Add(reminder);
				}

				calendarReminders.Insert(itemsToInsert);
			}
		}
	}

	/// <summary>
	/// Replaces both child collections with fresh ones read from the child repositories.
	/// </summary>
	private void MaterializeItem(CalendarEvent calendarEvent)
	{
		calendarEvent.Attendees = MaterializeCollectionItems(calendarEvent, CalendarAttendeeColumn.EventId, calendarAttendees);
		calendarEvent.Reminders = MaterializeCollectionItems(calendarEvent, CalendarReminderColumn.EventId, calendarReminders);
	}

	/// <summary>
	/// Issues two child lookups per event, so 50 events cost 100 Find calls.
	/// </summary>
	protected override void OnItemsMaterialized(IReadOnlyList<CalendarEvent> items)
	{
		for (var i = 0; i < items.Count; i++)
		{
			MaterializeItem(items[i]);
		}
	}

	/// <summary>
	/// Finds the child rows whose given column equals the event's Id and copies them into a new
	/// DataItemCollection. It is generic so attendees and reminders share the same code.
	/// </summary>
	private DataItemCollection<TEntity> MaterializeCollectionItems<TEntity, TColumn>(CalendarEvent calendarEvent, TColumn column, DataRepository<TEntity, TColumn> repository)
		where TEntity : DataItem
		where TColumn : Enum
	{
		var items = repository.Find(column, calendarEvent.Id);

		var dataItemCollection = new DataItemCollection<TEntity>();

		for (var i = 0; i < items.Count; i++)
		{
			dataItemCollection.Add(items[i]);
		}
		
		return dataItemCollection;
	}
	
	/// <summary>
	/// Maps each column to its reader ordinal and is built once on first access. CreateItem reads
	/// ordinals 1 through 49 in this order. Id sits at 0 and arrives separately as the id argument.
	/// </summary>
	protected override Dictionary<CalendarEventColumn, int> ColumnToIndexMap => columnToIndexMap ??= new Dictionary<CalendarEventColumn, int>()
	{
		[CalendarEventColumn.Id] = 0,
		[CalendarEventColumn.RemoteId] = 1,
		[CalendarEventColumn.RemoteVersionId] = 2,
		[CalendarEventColumn.SyncFlag] = 3,
		[CalendarEventColumn.LocalVersion] = 4,
		[CalendarEventColumn.FolderId] = 5,
		[CalendarEventColumn.CreationDate] = 6,
		[CalendarEventColumn.StartDate] = 7,
		[CalendarEventColumn.StartDateTimeZoneId] = 8,
		[CalendarEventColumn.EndDate] = 9,
		[CalendarEventColumn.EndDateTimeZoneId] = 10,
		[CalendarEventColumn.RecurrenceType] = 11,
		[CalendarEventColumn.Summary] = 12,
		[CalendarEventColumn.Description] = 13,
		[CalendarEventColumn.Location] = 14,
		[CalendarEventColumn.Categories] = 15,
		[CalendarEventColumn.ScheduleType] = 16,
		[CalendarEventColumn.Transparency] = 17,
		[CalendarEventColumn.IntendedTransparency] = 18,
		[CalendarEventColumn.EventStatus] = 19,
		[CalendarEventColumn.Duration] = 20,
		[CalendarEventColumn.Frequency] = 21,
		[CalendarEventColumn.Until] = 22,
		[CalendarEventColumn.RecurrenceCount] = 23,
		[CalendarEventColumn.RecurrenceInterval] = 24,
		[CalendarEventColumn.BySecond] = 25,
		[CalendarEventColumn.ByMinute] = 26,
		[CalendarEventColumn.ByHour] = 27,
		[CalendarEventColumn.ByDay] = 28,
		[CalendarEventColumn.ByMonthDay] = 29,
		[CalendarEventColumn.ByYearDay] = 30,
		[CalendarEventColumn.ByWeekNo] = 31,
		[CalendarEventColumn.ByMonth] = 32,
		[CalendarEventColumn.BySetPos] = 33,
		[CalendarEventColumn.WeekStart] = 34,
		[CalendarEventColumn.RecurrenceId] = 35,
		[CalendarEventColumn.RecurrenceIdTimeZoneId] = 36,
		[CalendarEventColumn.DeletedOcurrences] = 37,
		[CalendarEventColumn.OverridenRecurrenceIds] = 38,
		[CalendarEventColumn.ComponentIdentifier] = 39,
		[CalendarEventColumn.ComponentSequence] = 40,
		[CalendarEventColumn.ComponentLastModified] = 41,
		[CalendarEventColumn.OrganizerDisplayName] = 42,
		[CalendarEventColumn.OrganizerAddress] = 43,
		[CalendarEventColumn.Comment] = 44,
		[CalendarEventColumn.Priority] = 45,
		[CalendarEventColumn.OnlineMeetingJoinUrl] = 46,
		[CalendarEventColumn.OnlineMeetingProperties] = 47,
		[CalendarEventColumn.OnlineMeetingUpdateUrl] = 48,
		[CalendarEventColumn.OnlineMeetingConfLink] = 49,
	};

	/// <summary>
	/// Converts the enum's underlying value to ulong. GetColumnByValue casts it back, so a column
	/// round-trips unchanged, and IsModified uses the same cast.
	/// </summary>
	protected override ulong GetColumnValue(CalendarEventColumn column)
	{
		return (ulong)column;
	}

	protected override CalendarEventColumn GetColumnByValue(ulong column)
	{
		return (CalendarEventColumn)column;
	}

	/// <summary>
	/// Must match the table name given to the attribute on the class.
	/// </summary>
	protected override string TableName => "CalendarEvent";

	/// <summary>
	/// Arguments are positional, so their order must match both the CalendarEvent constructor
	/// parameters and the ordinals in ColumnToIndexMap. Nullable text columns go through IsDBNull;
	/// the rest are read directly. The id is applied afterwards with SetId.
	/// </summary>
	protected override CalendarEvent CreateItem<TDataReader>(ulong id, TDataReader dataReader)
	{
		var item = new CalendarEvent(
			dataReader.IsDBNull(1) ? null : dataReader.GetString(1),
			dataReader.IsDBNull(2) ? null : dataReader.GetString(2),
			(Organizer.Common.Enums.SyncFlag)dataReader.GetInt32(3),
			(ulong)dataReader.GetInt64(4),
			(ulong)dataReader.GetInt64(5),
			dataReader.GetInt64(6),
			dataReader.GetInt64(7),
			dataReader.IsDBNull(8) ? null : dataReader.GetString(8),
			dataReader.GetInt64(9),
			dataReader.IsDBNull(10) ? null : dataReader.GetString(10),
			(EventRecurrenceType)dataReader.GetInt32(11),
			dataReader.IsDBNull(12) ? null : dataReader.GetString(12),
			dataReader.IsDBNull(13) ? null : dataReader.GetString(13),
			dataReader.IsDBNull(14) ? null : dataReader.GetString(14),
			dataReader.IsDBNull(15) ? null : dataReader.GetString(15),
			(EventScheduleType)dataReader.GetInt32(16),
			(EventTransparency)dataReader.GetInt32(17),
			(EventTransparency)dataReader.GetInt32(18),
			(ParticipationStatus)dataReader.GetInt32(19),
			dataReader.GetInt64(20),
			(RecurrenceFrequency)dataReader.GetInt32(21),
			dataReader.GetInt64(22),
			dataReader.GetInt32(23),
			dataReader.GetInt32(24),
			dataReader.IsDBNull(25) ? null : dataReader.GetString(25),
			dataReader.IsDBNull(26) ? null : dataReader.GetString(26),
			dataReader.IsDBNull(27) ? null : dataReader.GetString(27),
			dataReader.IsDBNull(28) ? null : dataReader.GetString(28),
			dataReader.IsDBNull(29) ? null : dataReader.GetString(29),
			dataReader.IsDBNull(30) ? null : dataReader.GetString(30),
			dataReader.IsDBNull(31) ? null : dataReader.GetString(31),
			dataReader.IsDBNull(32) ? null : dataReader.GetString(32),
			dataReader.IsDBNull(33) ? null : dataReader.GetString(33),
			(DayOfWeek)dataReader.GetInt32(34),
			dataReader.GetInt64(35),
			dataReader.IsDBNull(36) ? null : dataReader.GetString(36),
			dataReader.IsDBNull(37) ? null : dataReader.GetString(37),
			dataReader.IsDBNull(38) ? null : dataReader.GetString(38),
			dataReader.IsDBNull(39) ? null : dataReader.GetString(39),
			dataReader.GetInt32(40),
			dataReader.GetInt64(41),
			dataReader.IsDBNull(42) ? null : dataReader.GetString(42),
			dataReader.IsDBNull(43) ? null : dataReader.GetString(43),
			dataReader.IsDBNull(44) ? null : dataReader.GetString(44),
			dataReader.GetInt32(45),
			dataReader.IsDBNull(46) ? null : dataReader.GetString(46),
			dataReader.IsDBNull(47) ? null : dataReader.GetString(47),
			dataReader.IsDBNull(48) ? null : dataReader.GetString(48),
			dataReader.IsDBNull(49) ? null : dataReader.GetString(49)
		);

		SetId(item, id);

		return item;
	}

	/// <summary>
	/// Maps each column to a property name. Id is a literal, and nameof keeps the other entries in
	/// step when a CalendarEvent property is renamed.
	/// </summary>
	protected override Dictionary<CalendarEventColumn, string> CreateMap() => new()
	{
		[CalendarEventColumn.Id] = "Id",
		[CalendarEventColumn.RemoteId] = nameof(CalendarEvent.RemoteId), 
		[CalendarEventColumn.RemoteVersionId] = nameof(CalendarEvent.RemoteVersionId), 
		[CalendarEventColumn.SyncFlag] = nameof(CalendarEvent.SyncFlag), 
		[CalendarEventColumn.LocalVersion] = nameof(CalendarEvent.LocalVersion), 
		[CalendarEventColumn.FolderId] = nameof(CalendarEvent.FolderId), 
		[CalendarEventColumn.CreationDate] = nameof(CalendarEvent.CreationDate), 
		[CalendarEventColumn.StartDate] = nameof(CalendarEvent.StartDate), 
		[CalendarEventColumn.StartDateTimeZoneId] = nameof(CalendarEvent.StartDateTimeZoneId), 
		[CalendarEventColumn.EndDate] = nameof(CalendarEvent.EndDate), 
		[CalendarEventColumn.EndDateTimeZoneId] = nameof(CalendarEvent.EndDateTimeZoneId), 
		[CalendarEventColumn.RecurrenceType] = nameof(CalendarEvent.RecurrenceType), 
		[CalendarEventColumn.Summary] = nameof(CalendarEvent.Summary), 
		[CalendarEventColumn.Description] = nameof(CalendarEvent.Description), 
		[CalendarEventColumn.Location] = nameof(CalendarEvent.Location), 
		[CalendarEventColumn.Categories] = nameof(CalendarEvent.Categories), 
		[CalendarEventColumn.ScheduleType] = nameof(CalendarEvent.ScheduleType), 
		[CalendarEventColumn.Transparency] = nameof(CalendarEvent.Transparency), 
		[CalendarEventColumn.IntendedTransparency] = nameof(CalendarEvent.IntendedTransparency), 
		[CalendarEventColumn.EventStatus] = nameof(CalendarEvent.EventStatus), 
		[CalendarEventColumn.Duration] = nameof(CalendarEvent.Duration), 
		[CalendarEventColumn.Frequency] = nameof(CalendarEvent.Frequency), 
		[CalendarEventColumn.Until] = nameof(CalendarEvent.Until), 
		[CalendarEventColumn.RecurrenceCount] = nameof(CalendarEvent.RecurrenceCount), 
		[CalendarEventColumn.RecurrenceInterval] = nameof(CalendarEvent.RecurrenceInterval), 
		[CalendarEventColumn.BySecond] = nameof(CalendarEvent.BySecond), 
		[CalendarEventColumn.ByMinute] = nameof(CalendarEvent.ByMinute), 
		[CalendarEventColumn.ByHour] = nameof(CalendarEvent.ByHour), 
		[CalendarEventColumn.ByDay] = nameof(CalendarEvent.ByDay), 
		[CalendarEventColumn.ByMonthDay] = nameof(CalendarEvent.ByMonthDay), 
		[CalendarEventColumn.ByYearDay] = nameof(CalendarEvent.ByYearDay), 
		[CalendarEventColumn.ByWeekNo] = nameof(CalendarEvent.ByWeekNo), 
		[CalendarEventColumn.ByMonth] = nameof(CalendarEvent.ByMonth), 
		[CalendarEventColumn.BySetPos] = nameof(CalendarEvent.BySetPos), 
		[CalendarEventColumn.WeekStart] = nameof(CalendarEvent.WeekStart), 
		[CalendarEventColumn.RecurrenceId] = nameof(CalendarEvent.RecurrenceId), 
		[CalendarEventColumn.RecurrenceIdTimeZoneId] = nameof(CalendarEvent.RecurrenceIdTimeZoneId), 
		[CalendarEventColumn.DeletedOcurrences] = nameof(CalendarEvent.DeletedOcurrences), 
		[CalendarEventColumn.OverridenRecurrenceIds] = nameof(CalendarEvent.OverridenRecurrenceIds), 
		[CalendarEventColumn.ComponentIdentifier] = nameof(CalendarEvent.ComponentIdentifier), 
		[CalendarEventColumn.ComponentSequence] = nameof(CalendarEvent.ComponentSequence), 
		[CalendarEventColumn.ComponentLastModified] = nameof(CalendarEvent.ComponentLastModified), 
		[CalendarEventColumn.OrganizerDisplayName] = nameof(CalendarEvent.OrganizerDisplayName), 
		[CalendarEventColumn.OrganizerAddress] = nameof(CalendarEvent.OrganizerAddress), 
		[CalendarEventColumn.Comment] = nameof(CalendarEvent.Comment),
		[CalendarEventColumn.Priority] = nameof(CalendarEvent.Priority),
		[CalendarEventColumn.OnlineMeetingJoinUrl] = nameof(CalendarEvent.OnlineMeetingJoinUrl),
		[CalendarEventColumn.OnlineMeetingProperties] = nameof(CalendarEvent.OnlineMeetingProperties),
		[CalendarEventColumn.OnlineMeetingUpdateUrl] = nameof(CalendarEvent.OnlineMeetingUpdateUrl),
		[CalendarEventColumn.OnlineMeetingConfLink] = nameof(CalendarEvent.OnlineMeetingConfLink),
	};

	/// <summary>
	/// Supplies values for writing. Null reference-type properties become DBNull.Value so the
	/// parameter sends SQL NULL, while value types are boxed as they are. Id has no arm, so asking
	/// for it reaches the throwing default.
	/// </summary>
	protected override object GetValue(CalendarEvent item, CalendarEventColumn field)
	{
		return field switch
		{
			CalendarEventColumn.RemoteId => (object)item.RemoteId ?? DBNull.Value,
			CalendarEventColumn.RemoteVersionId => (object)item.RemoteVersionId ?? DBNull.Value,
			CalendarEventColumn.SyncFlag => item.SyncFlag,
			CalendarEventColumn.LocalVersion => item.LocalVersion,
			CalendarEventColumn.FolderId => item.FolderId,
			CalendarEventColumn.CreationDate => item.CreationDate,
			CalendarEventColumn.StartDate => item.StartDate,
			CalendarEventColumn.StartDateTimeZoneId => (object)item.StartDateTimeZoneId ?? DBNull.Value,
			CalendarEventColumn.EndDate => item.EndDate,
			CalendarEventColumn.EndDateTimeZoneId => (object)item.EndDateTimeZoneId ?? DBNull.Value,
			CalendarEventColumn.RecurrenceType => item.RecurrenceType,
			CalendarEventColumn.Summary => (object)item.Summary ?? DBNull.Value,
			CalendarEventColumn.Description => (object)item.Description ?? DBNull.Value,
			CalendarEventColumn.Location => (object)item.Location ?? DBNull.Value,
			CalendarEventColumn.Categories => (object)item.Categories ?? DBNull.Value,
			CalendarEventColumn.ScheduleType => item.ScheduleType,
			CalendarEventColumn.Transparency => item.Transparency,
			CalendarEventColumn.IntendedTransparency => item.IntendedTransparency,
			CalendarEventColumn.EventStatus => item.EventStatus,
			CalendarEventColumn.Duration => item.Duration,
			CalendarEventColumn.Frequency => item.Frequency,
			CalendarEventColumn.Until => item.Until,
			CalendarEventColumn.RecurrenceCount => item.RecurrenceCount,
			CalendarEventColumn.RecurrenceInterval => item.RecurrenceInterval,
			CalendarEventColumn.BySecond => (object)item.BySecond ?? DBNull.Value,
			CalendarEventColumn.ByMinute => (object)item.ByMinute ?? DBNull.Value,
			CalendarEventColumn.ByHour => (object)item.ByHour ?? DBNull.Value,
			CalendarEventColumn.ByDay => (object)item.ByDay ?? DBNull.Value,
			CalendarEventColumn.ByMonthDay => (object)item.ByMonthDay ?? DBNull.Value,
			CalendarEventColumn.ByYearDay => (object)item.ByYearDay ?? DBNull.Value,
			CalendarEventColumn.ByWeekNo => (object)item.ByWeekNo ?? DBNull.Value,
			CalendarEventColumn.ByMonth => (object)item.ByMonth ?? DBNull.Value,
			CalendarEventColumn.BySetPos => (object)item.BySetPos ?? DBNull.Value,
			CalendarEventColumn.WeekStart => item.WeekStart,
			CalendarEventColumn.RecurrenceId => item.RecurrenceId,
			CalendarEventColumn.RecurrenceIdTimeZoneId => (object)item.RecurrenceIdTimeZoneId ?? DBNull.Value,
			CalendarEventColumn.DeletedOcurrences => (object)item.DeletedOcurrences ?? DBNull.Value,
			CalendarEventColumn.OverridenRecurrenceIds => (object)item.OverridenRecurrenceIds ?? DBNull.Value,
			CalendarEventColumn.ComponentIdentifier => (object)item.ComponentIdentifier ?? DBNull.Value,
			CalendarEventColumn.ComponentSequence => item.ComponentSequence,
			CalendarEventColumn.ComponentLastModified => item.ComponentLastModified,
			CalendarEventColumn.OrganizerDisplayName => (object)item.OrganizerDisplayName ?? DBNull.Value,
			CalendarEventColumn.OrganizerAddress => (object)item.OrganizerAddress ?? DBNull.Value,
			CalendarEventColumn.Comment => (object)item.Comment ?? DBNull.Value,
			CalendarEventColumn.Priority => item.Priority,
			CalendarEventColumn.OnlineMeetingJoinUrl => (object)item.OnlineMeetingJoinUrl ?? DBNull.Value,
			CalendarEventColumn.OnlineMeetingProperties => (object)item.OnlineMeetingProperties ?? DBNull.Value,
			CalendarEventColumn.OnlineMeetingUpdateUrl => (object)item.OnlineMeetingUpdateUrl ?? DBNull.Value,
			CalendarEventColumn.OnlineMeetingConfLink => (object)item.OnlineMeetingConfLink ?? DBNull.Value,
			_ => throw new NotImplementedException($"Unsupported type {nameof(CalendarEventColumn)}.{field}")
		};
	}

	/// <summary>
	/// Delegates to CalendarEventEntityDataExtensions.Set, so supporting a new column also means
	/// adding it there.
	/// </summary>
	protected override void Set(CalendarEvent item, in ColumnValue<CalendarEventColumn> value)
	{
		CalendarEventEntityDataExtensions.Set(item, in value);
	}

	/// <summary>
	/// Records only the columns that IsModified flags, each with its current value and keyed by the
	/// item's Id. A newly added column must also be listed here, or changes to it are not grouped.
	/// </summary>
	protected override void AddToModificationGroups(CalendarEvent item, ModificationGrouping<CalendarEventColumn> modificationGrouping)
	{
		if (IsModified(item, (ulong)CalendarEventColumn.RemoteId)) { modificationGrouping.Add(item.Id, CalendarEventColumn.RemoteId, item.RemoteId); }
		if (IsModified(item, (ulong)CalendarEventColumn.RemoteVersionId)) { modificationGrouping.Add(item.Id, CalendarEventColumn.RemoteVersionId, item.RemoteVersionId); }
		if (IsModified(item, (ulong)CalendarEventColumn.SyncFlag)) { modificationGrouping.Add(item.Id, CalendarEventColumn.SyncFlag, item.SyncFlag); }
		if (IsModified(item, (ulong)CalendarEventColumn.LocalVersion)) { modificationGrouping.Add(item.Id, CalendarEventColumn.LocalVersion, item.LocalVersion); }
		if (IsModified(item, (ulong)CalendarEventColumn.FolderId)) { modificationGrouping.Add(item.Id, CalendarEventColumn.FolderId, item.FolderId); }
		if (IsModified(item, (ulong)CalendarEventColumn.CreationDate)) { modificationGrouping.Add(item.Id, CalendarEventColumn.CreationDate, item.CreationDate); }
		if (IsModified(item, (ulong)CalendarEventColumn.StartDate)) { modificationGrouping.Add(item.Id, CalendarEventColumn.StartDate, item.StartDate); }
		if (IsModified(item, (ulong)CalendarEventColumn.StartDateTimeZoneId)) { modificationGrouping.Add(item.Id, CalendarEventColumn.StartDateTimeZoneId, item.StartDateTimeZoneId); }
		if (IsModified(item, (ulong)CalendarEventColumn.EndDate)) { modificationGrouping.Add(item.Id, CalendarEventColumn.EndDate, item.EndDate); }
		if (IsModified(item, (ulong)CalendarEventColumn.EndDateTimeZoneId)) { modificationGrouping.Add(item.Id, CalendarEventColumn.EndDateTimeZoneId, item.EndDateTimeZoneId); }
		if (IsModified(item, (ulong)CalendarEventColumn.RecurrenceType)) { modificationGrouping.Add(item.Id, CalendarEventColumn.RecurrenceType, item.RecurrenceType); }
		if (IsModified(item, (ulong)CalendarEventColumn.Summary)) { modificationGrouping.Add(item.Id, CalendarEventColumn.Summary, item.Summary); }
		if (IsModified(item, (ulong)CalendarEventColumn.Description)) { modificationGrouping.Add(item.Id, CalendarEventColumn.Description, item.Description); }
		if (IsModified(item, (ulong)CalendarEventColumn.Location)) { modificationGrouping.Add(item.Id, CalendarEventColumn.Location, item.Location); }
		if (IsModified(item, (ulong)CalendarEventColumn.Categories)) { modificationGrouping.Add(item.Id, CalendarEventColumn.Categories, item.Categories); }
		if (IsModified(item, (ulong)CalendarEventColumn.ScheduleType)) { modificationGrouping.Add(item.Id, CalendarEventColumn.ScheduleType, item.ScheduleType); }
		if (IsModified(item, (ulong)CalendarEventColumn.Transparency)) { modificationGrouping.Add(item.Id, CalendarEventColumn.Transparency, item.Transparency); }
		if (IsModified(item, (ulong)CalendarEventColumn.IntendedTransparency)) { modificationGrouping.Add(item.Id, CalendarEventColumn.IntendedTransparency, item.IntendedTransparency); }
		if (IsModified(item, (ulong)CalendarEventColumn.EventStatus)) { modificationGrouping.Add(item.Id, CalendarEventColumn.EventStatus, item.EventStatus); }
		if (IsModified(item, (ulong)CalendarEventColumn.Duration)) { modificationGrouping.Add(item.Id, CalendarEventColumn.Duration, item.Duration); }
		if (IsModified(item, (ulong)CalendarEventColumn.Frequency)) { modificationGrouping.Add(item.Id, CalendarEventColumn.Frequency, item.Frequency); }
		if (IsModified(item, (ulong)CalendarEventColumn.Until)) { modificationGrouping.Add(item.Id, CalendarEventColumn.Until, item.Until); }
		if (IsModified(item, (ulong)CalendarEventColumn.RecurrenceCount)) { modificationGrouping.Add(item.Id, CalendarEventColumn.RecurrenceCount, item.RecurrenceCount); }
		if (IsModified(item, (ulong)CalendarEventColumn.RecurrenceInterval)) { modificationGrouping.Add(item.Id, CalendarEventColumn.RecurrenceInterval, item.RecurrenceInterval); }
		if (IsModified(item, (ulong)CalendarEventColumn.BySecond)) { modificationGrouping.Add(item.Id, CalendarEventColumn.BySecond, item.BySecond); }
		if (IsModified(item, (ulong)CalendarEventColumn.ByMinute)) { modificationGrouping.Add(item.Id, CalendarEventColumn.ByMinute, item.ByMinute); }
		if (IsModified(item, (ulong)CalendarEventColumn.ByHour)) { modificationGrouping.Add(item.Id, CalendarEventColumn.ByHour, item.ByHour); }
		if (IsModified(item, (ulong)CalendarEventColumn.ByDay)) { modificationGrouping.Add(item.Id, CalendarEventColumn.ByDay, item.ByDay); }
		if (IsModified(item, (ulong)CalendarEventColumn.ByMonthDay)) { modificationGrouping.Add(item.Id, CalendarEventColumn.ByMonthDay, item.ByMonthDay); }
		if (IsModified(item, (ulong)CalendarEventColumn.ByYearDay)) { modificationGrouping.Add(item.Id, CalendarEventColumn.ByYearDay, item.ByYearDay); }
		if (IsModified(item, (ulong)CalendarEventColumn.ByWeekNo)) { modificationGrouping.Add(item.Id, CalendarEventColumn.ByWeekNo, item.ByWeekNo); }
		if (IsModified(item, (ulong)CalendarEventColumn.ByMonth)) { modificationGrouping.Add(item.Id, CalendarEventColumn.ByMonth, item.ByMonth); }
		if (IsModified(item, (ulong)CalendarEventColumn.BySetPos)) { modificationGrouping.Add(item.Id, CalendarEventColumn.BySetPos, item.BySetPos); }
		if (IsModified(item, (ulong)CalendarEventColumn.WeekStart)) { modificationGrouping.Add(item.Id, CalendarEventColumn.WeekStart, item.WeekStart); }
		if (IsModified(item, (ulong)CalendarEventColumn.RecurrenceId)) { modificationGrouping.Add(item.Id, CalendarEventColumn.RecurrenceId, item.RecurrenceId); }
		if (IsModified(item, (ulong)CalendarEventColumn.RecurrenceIdTimeZoneId)) { modificationGrouping.Add(item.Id, CalendarEventColumn.RecurrenceIdTimeZoneId, item.RecurrenceIdTimeZoneId); }
		if (IsModified(item, (ulong)CalendarEventColumn.DeletedOcurrences)) { modificationGrouping.Add(item.Id, CalendarEventColumn.DeletedOcurrences, item.DeletedOcurrences); }
		if (IsModified(item, (ulong)CalendarEventColumn.OverridenRecurrenceIds)) { modificationGrouping.Add(item.Id, CalendarEventColumn.OverridenRecurrenceIds, item.OverridenRecurrenceIds); }
		if (IsModified(item, (ulong)CalendarEventColumn.ComponentIdentifier)) { modificationGrouping.Add(item.Id, CalendarEventColumn.ComponentIdentifier, item.ComponentIdentifier); }
		if (IsModified(item, (ulong)CalendarEventColumn.ComponentSequence)) { modificationGrouping.Add(item.Id, CalendarEventColumn.ComponentSequence, item.ComponentSequence); }
		if (IsModified(item, (ulong)CalendarEventColumn.ComponentLastModified)) { modificationGrouping.Add(item.Id, CalendarEventColumn.ComponentLastModified, item.ComponentLastModified); }
		if (IsModified(item, (ulong)CalendarEventColumn.OrganizerDisplayName)) { modificationGrouping.Add(item.Id, CalendarEventColumn.OrganizerDisplayName, item.OrganizerDisplayName); }
		if (IsModified(item, (ulong)CalendarEventColumn.OrganizerAddress)) { modificationGrouping.Add(item.Id, CalendarEventColumn.OrganizerAddress, item.OrganizerAddress); }
		if (IsModified(item, (ulong)CalendarEventColumn.Comment)) { modificationGrouping.Add(item.Id, CalendarEventColumn.Comment, item.Comment); }
		if (IsModified(item, (ulong)CalendarEventColumn.Priority)) { modificationGrouping.Add(item.Id, CalendarEventColumn.Priority, item.Priority); }
		if (IsModified(item, (ulong)CalendarEventColumn.OnlineMeetingJoinUrl)) { modificationGrouping.Add(item.Id, CalendarEventColumn.OnlineMeetingJoinUrl, item.OnlineMeetingJoinUrl); }
		if (IsModified(item, (ulong)CalendarEventColumn.OnlineMeetingProperties)) { modificationGrouping.Add(item.Id, CalendarEventColumn.OnlineMeetingProperties, item.OnlineMeetingProperties); }
		if (IsModified(item, (ulong)CalendarEventColumn.OnlineMeetingUpdateUrl)) { modificationGrouping.Add(item.Id, CalendarEventColumn.OnlineMeetingUpdateUrl, item.OnlineMeetingUpdateUrl); }
		if (IsModified(item, (ulong)CalendarEventColumn.OnlineMeetingConfLink)) { modificationGrouping.Add(item.Id, CalendarEventColumn.OnlineMeetingConfLink, item.OnlineMeetingConfLink); }
	}

	/// <summary>
	/// Returns the given reader unchanged, whatever columnsToRead contains.
	/// </summary>
	protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params CalendarEventColumn[] columnsToRead)
	{
		return dbDataReader;
	}
}
