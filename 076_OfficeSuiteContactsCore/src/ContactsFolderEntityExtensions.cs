/*
 * Turns a server address book into a folder entity, refreshes an existing folder from another one,
 * and decides whether a folder's contents may be edited.
 */
using OfficeSuite.Contacts.Storage.Entities;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

namespace OfficeSuite.Contacts.Core;

public static class ContactsFolderEntityExtensions
{
	/// <summary>
	/// The address book's Uri becomes RemoteId and its CTag becomes RemoteVersionId; report names
	/// are joined with commas, so two reports "x" and "y" become "x,y".
	/// </summary>
	public static Folder ToFolderEntity(this Addressbook addressbook, ulong? principalId)
	{
		return new Folder
		{
			Name = addressbook.DisplayName,
			RemoteId = addressbook.Uri,
			RemoteVersionId = addressbook.CTag,
			ResourceClass = addressbook.ResourceClass,
			ResourceTypes = addressbook.ResourceTypes,
			UserPrivileges = addressbook.UserPrivileges,
			SupportedReportSet = string.Join(",", addressbook.SupportedReportSet),
			UserPrincipalId = principalId
		};
	}

	public static void UpdateFrom(this Folder updated, Folder from)
	{
		// A null source leaves the folder unchanged; Local, IsReadOnly and FolderFlags are never
		// assigned here, so they stay as they were.
		if (from == null)
		{
			return;
		}

		updated.RemoteId = from.RemoteId;
		updated.RemoteVersionId = from.RemoteVersionId;
		updated.Name = from.Name;
		updated.ResourceTypes = from.ResourceTypes;
		updated.ResourceClass = from.ResourceClass;
		updated.SupportedReportSet = from.SupportedReportSet;
		updated.UserPrivileges = from.UserPrivileges;
		updated.UserPrincipalId = from.UserPrincipalId;
	}
	
	/// <summary>
	/// A local folder skips the IsReadOnly and Write privilege checks; every folder must still have
	/// the Address resource type and carry neither the ReadOnly nor the System folder flag.
	/// </summary>
	public static bool CanManipulate(this Folder folder)
	{
		return (folder.Local
			   || (!folder.IsReadOnly
			       && folder.UserPrivileges.HasFlag(UserPrivileges.Write)))
			   && folder.ResourceTypes.HasFlag(ResourceTypes.Address)
			   && !folder.FolderFlags.HasFlag(FolderFlags.ReadOnly)
			   && !folder.FolderFlags.HasFlag(FolderFlags.System);
	}
}
