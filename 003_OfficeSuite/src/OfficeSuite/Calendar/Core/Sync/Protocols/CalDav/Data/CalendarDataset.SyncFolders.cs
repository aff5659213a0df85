/*
 * Holds one calendar account's folders: a root, an optional scheduling inbox and outbox, and child
 * calendars. It also merges a server-side snapshot into the stored copy. The first constructor
 * converts ChildCalendar results into Folder entities and picks default-folder candidates; the
 * second wraps existing Folder entities. Update treats this instance as the stored state and its
 * argument as the server state, and issues Insert, Delete and Update calls on context.Folders.
 * Enumeration yields root, inbox, outbox, then children.
 */
using System;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Calendar.Domain;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Calendar.Core.DataServices;
using ResourceTypes = GalreRex.Dav.Domain.Enums.ResourceTypes;
using OfficeSuite.Storage.Enums;
using OfficeSuite.Organizer.Core.Colors;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Data;

public class CalendarDataset : IEnumerable<Folder>
{
	#region Construction

	/// <summary>
	/// Inbox and outbox may be null. When an inbox exists, only children supporting VEvent become
	/// default candidates; otherwise every child does.
	/// </summary>
	public CalendarDataset(ChildCalendar root, IEnumerable<ChildCalendar> children, ChildCalendar inbox,
		ChildCalendar outbox, string userPrincipal)
	{
		Root = root.ToFolderEntity();

		Children = children
			.Select(c => c.ToFolderEntity())
			.ToList();

		Inbox = inbox?.ToFolderEntity();
		Outbox = outbox?.ToFolderEntity();

		UserPrincipal = userPrincipal;

		if (Inbox is not null)
		{
			DefaultFolderCandidates = Children
				?.Where(c => c.Components.HasFlag(CalendarComponents.VEvent))
				.ToList();
		}
		else
		{
			DefaultFolderCandidates = Children.ToList();
		}
	}

	/// <summary>
	/// Leaves DefaultFolderCandidates null.
	/// </summary>
	public CalendarDataset(Folder root, Folder inbox, Folder outbox, IEnumerable<Folder> children, string userPrincipal)
	{
		Root = root;
		Inbox = inbox;
		Outbox = outbox;
		Children = children.ToList();
		UserPrincipal = userPrincipal;
	}

	#endregion

	#region Properties

	public IReadOnlyList<Folder> Children { get; }
	public IReadOnlyList<Folder> DefaultFolderCandidates { get; }
	public Folder Inbox { get; private set; }
	public Folder Outbox { get; private set; }
	public Folder Root { get; }
	public string UserPrincipal { get; }

	#endregion

	#region Methods

	/// <summary>
	/// Copies from the source only when the target has never been synced (no RemoteId) or the
	/// remote version ids differ; equal versions leave it untouched and return false. The parent-id
	/// delegate is evaluated only when copying.
	/// </summary>
	private bool UpdateServiceFolder(Folder targetFolder, Folder sourceFolder, Func<ulong?> parentFolderIdSelector)
	{
		var updated = false;

		if (targetFolder.RemoteId == null || targetFolder.RemoteVersionId != sourceFolder.RemoteVersionId)
		{
			targetFolder.UpdateFrom(sourceFolder);
			targetFolder.IsCurrentPrincipal = sourceFolder.IsCurrentPrincipal;
			targetFolder.SyncStatus = SyncStatus.Synced;
			targetFolder.ParentFolderId = parentFolderIdSelector();

			updated = true;
		}

		return updated;
	}

	/// <summary>
	/// With updateRoot false the root is left as stored. Every folder changed in place is collected
	/// and written by one Update call at the end.
	/// </summary>
	public void Update(CalendarDataset other, ICalendarAccountDbContext context, bool updateRoot)
	{
		var updatedCalendars = new List<Folder>();

		if (updateRoot)
		{
			if (UpdateServiceFolder(Root, other.Root, () => null))
			{
				updatedCalendars.Add(Root);
			}
		}

		// Inbox & Outbox

		if (Inbox is not null && other.Inbox is not null)
		{
			if (UpdateServiceFolder(Inbox, other.Inbox, () => Root.Id))
			{
				updatedCalendars.Add(Inbox);
			}
		}
		else if (other.Inbox is not null)
		{
			// The server has an inbox the stored set lacks: it is adopted, placed under the root,
			// typed and flagged as inbox, and inserted. A stored inbox absent on the server is
			// left alone; the outbox follows the same rules.
			Inbox = other.Inbox;
			Inbox.ParentFolderId = Root.Id;
			Inbox.ResourceTypes = ResourceTypes.ScheduleInbox;
			Inbox.FolderFlags = FolderFlags.Inbox;
			context.Folders.Insert(new[] { Inbox });
		}

		if (Outbox is not null && other.Outbox is not null)
		{
			if (UpdateServiceFolder(Outbox, other.Outbox, () => Root.Id))
			{
				updatedCalendars.Add(Outbox);
			}
		}
		else if (other.Outbox is not null)
		{
			Outbox = other.Outbox;
			Outbox.ParentFolderId = Root.Id;
			Outbox.ResourceTypes = ResourceTypes.ScheduleOutbox;
			Outbox.FolderFlags = FolderFlags.Outbox;
			context.Folders.Insert(new[] { Outbox });
		}

		// Calendars

		var otherChildrenCalendars = other.Children
			.Where(c => c.ResourceTypes.HasFlag(ResourceTypes.Calendar))
			.ToList();

		// children to add

		var newChildren = otherChildrenCalendars
			.Where(c => Children.All(rc => rc.RemoteId != c.RemoteId))
			.ToList();

		// New calendars have a RemoteId unknown locally. Those without VEvent are flagged as task
		// folders, a colour is assigned if missing, they are queued for server-to-client sync, and
		// they are checked only if they belong to the current principal.
		foreach (var calendar in newChildren)
		{
			calendar.ParentFolderId = Root.Id;

			if (!calendar.Components.HasFlag(CalendarComponents.VEvent))
			{
				calendar.SetFolderFlags(FolderFlags.Tasks);
			}

			if (calendar.Color is null)
			{
				calendar.Color = AppealingColors.NextColor;
			}

			calendar.SyncStatus = SyncStatus.SyncServerToClient;
			calendar.IsChecked = calendar.IsCurrentPrincipal;
		}

		context.Folders.Insert(newChildren);

		// Deletes stored children the server no longer lists, except inbox-flagged and local
		// calendars.
		var calendarsToDelete = Children
			.Where(
				c => otherChildrenCalendars.All(rc => rc.RemoteId != c.RemoteId) && //don't exist on server 
				     !c.FolderFlags.HasFlag(FolderFlags.Inbox) && //not equal inbox
				     !c.Local) // and is not local calendar
			.ToList();

		context.Folders.Delete(calendarsToDelete);

		var commonChildrenCalendars = Children
			.Where(c => otherChildrenCalendars.Any(rc => rc.RemoteId == c.RemoteId));

		foreach (var calendarToUpdate in commonChildrenCalendars)
		{
			// Single throws if the server lists two calendars with the same RemoteId.
			var calendarMetaData = otherChildrenCalendars.Single(c => c.RemoteId == calendarToUpdate.RemoteId);

			if (!calendarToUpdate.Components.HasFlag(CalendarComponents.VEvent))
			{
				calendarToUpdate.SetFolderFlags(FolderFlags.Tasks);
			}

			calendarToUpdate.UpdateFrom(calendarMetaData);
			calendarToUpdate.IsCurrentPrincipal = calendarMetaData.IsCurrentPrincipal;
			calendarToUpdate.ParentFolderId = Root.Id;

			// Only calendars that actually changed are queued for sync and for the final Update.
			if (calendarToUpdate.HasModifications())
			{
				calendarToUpdate.SyncStatus = SyncStatus.SyncServerToClient;
				updatedCalendars.Add(calendarToUpdate);
			}
		}

		context.Folders.Update(updatedCalendars);
	}

	#endregion

	#region IEnumerable Implementation

	/// <summary>
	/// Null root, inbox or outbox are skipped; Children must be non-null.
	/// </summary>
	public IEnumerator<Folder> GetEnumerator()
	{
		if (Root is not null)
		{
			yield return Root;
		}

		if (Inbox is not null)
		{
			yield return Inbox;
		}

		if (Outbox is not null)
		{
			yield return Outbox;
		}

		foreach (var folder in Children)
		{
			yield return folder;
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	#endregion
}
