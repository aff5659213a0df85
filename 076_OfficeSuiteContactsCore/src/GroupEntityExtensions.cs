/*
 * Copies the editable fields of a contact group, and of one group member's contact details, onto
 * an existing entity of the same type.
 */
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core;

public static class GroupEntityExtensions
{
	public static void CopyTo(this Group source, Group destination)
	{
		destination.Name = source.Name;
		destination.Notes = source.Notes;
		destination.FolderId = source.FolderId;
	}
	
	/// <summary>
	/// The contact id and account id are copied along with the display details, so the destination
	/// refers to the same contact.
	/// </summary>
	public static void CopyTo(this GroupContact source, GroupContact destination)
	{
		destination.ContactAccountId = source.ContactAccountId;
		destination.ContactDisplayName = source.ContactDisplayName;
		destination.ContactEmail = source.ContactEmail;
		destination.ContactId = source.ContactId;
		destination.ContactOrganization = source.ContactOrganization;
		destination.ContactTitle = source.ContactTitle;
	}
}
