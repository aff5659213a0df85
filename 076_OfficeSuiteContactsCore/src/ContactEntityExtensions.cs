/*
 * Copies field values from one storage entity onto another of the same type, for a contact and for
 * each kind of detail record attached to it (emails, phones, URLs, messengers, custom extensions,
 * cards, images, addresses). Each overload assigns its listed properties from source to
 * destination one by one, returns nothing, and leaves every property it does not list as the
 * destination already had it. Only the contact overload takes a flag, which decides whether the
 * remote identifiers are carried over as well.
 */
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core;

public static class ContactEntityExtensions
{
	/// <summary>
	/// Overwrites the destination's content fields with the source's; the destination object is
	/// updated in place, and properties not assigned here keep their current values.
	/// </summary>
	public static void CopyTo(this Contact source, Contact destination, bool copyProtocolInfo)
	{
		// With copyProtocolInfo false the destination keeps its own RemoteId and RemoteVersionId,
		// so only the contact content changes; with true both are taken from the source too.
		if (copyProtocolInfo)
		{
			destination.RemoteId = source.RemoteId;
			destination.RemoteVersionId = source.RemoteVersionId;
		}

		destination.Description = source.Description;
		destination.FirstName = source.FirstName;
		destination.LastName = source.LastName;
		destination.MiddleName = source.MiddleName;
		destination.FolderId = source.FolderId;
		destination.Type = source.Type;
		destination.Class = source.Class;
		destination.NickName = source.NickName;
		destination.DisplayName = source.DisplayName;
		destination.Birthday = source.Birthday;
		destination.Gender = source.Gender;
		destination.Anniversary = source.Anniversary;
		destination.FileAs = source.FileAs;
		destination.Comment = source.Comment;
		destination.Organization = source.Organization;
		destination.Title = source.Title;
		destination.Suffix = source.Suffix;
		destination.Prefix = source.Prefix;
		destination.Department = source.Department;
		destination.Categories = source.Categories;
		destination.FbUrl = source.FbUrl;
		destination.TimeZone = source.TimeZone;
		destination.ComponentIdentifier = source.ComponentIdentifier;
	}

	/// <summary>
	/// Copies address, preference and purpose together, so the destination entry carries the same
	/// ranking and role as the source.
	/// </summary>
	public static void CopyTo(this ContactEmail source, ContactEmail destination)
	{
		destination.Email = source.Email;
		destination.Preference = source.Preference;
		destination.Purpose = source.Purpose;
	}
		
	public static void CopyTo(this ContactTelephone source, ContactTelephone destination)
	{
		destination.Preference = source.Preference;
		destination.Purpose = source.Purpose;
		destination.Telephone = source.Telephone;
	}

	public static void CopyTo(this ContactUrl source, ContactUrl destination)
	{
		destination.Purpose = source.Purpose;
		destination.Url = source.Url;
	}

	public static void CopyTo(this ContactInstantMessenger source, ContactInstantMessenger destination)
	{
		destination.Uin = source.Uin;
		destination.Purpose = source.Purpose;
		destination.DisplayName = source.DisplayName;
	}

	public static void CopyTo(this ContactCustomExtension source, ContactCustomExtension destination)
	{
		destination.CustomExtension = source.CustomExtension;
	}

	public static void CopyTo(this ContactCard source, ContactCard destination)
	{
		destination.Content = source.Content;
		destination.Version = source.Version;
	}

	/// <summary>
	/// Content, extension and embedded flag are assigned together, so the destination describes the
	/// same image as the source.
	/// </summary>
	public static void CopyTo(this ContactImage source, ContactImage destination)
	{
		destination.Content = source.Content;
		destination.Extension = source.Extension;
		destination.IsEmbedded = source.IsEmbedded;
	}

	public static void CopyTo(this ContactAddress source, ContactAddress destination)
	{
		destination.City = source.City;
		destination.Country = source.Country;
		destination.County = source.County;
		destination.ExtendedAddress = source.ExtendedAddress;
		destination.GEO = source.GEO;
		destination.MailingName = source.MailingName;
		destination.Preference = source.Preference;
		destination.Purpose = source.Purpose;
		destination.Street = source.Street;
		destination.Zip = source.Zip;
	}
}
