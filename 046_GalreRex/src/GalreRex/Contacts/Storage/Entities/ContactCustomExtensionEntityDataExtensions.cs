/*
 * Assigns one column value to a contact custom extension, casting the boxed value to the
 * property's type. Id and unlisted columns throw.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities;

public static class ContactCustomExtensionEntityDataExtensions
{
	public static void Set(this ContactCustomExtension item, in ColumnValue<ContactCustomExtensionColumn> value)
	{
		switch (value.Column)
		{
			case ContactCustomExtensionColumn.Id:
				throw new InvalidOperationException("Setting ContactCustomExtensionColumn.Id is forbidden.");
			case ContactCustomExtensionColumn.ContactId:
				item.ContactId = (ulong)value.Value;
				break;
			case ContactCustomExtensionColumn.CustomExtension:
				// A null passes the string cast and clears the extension text, while a non-string
				// value throws InvalidCastException.
				item.CustomExtension = (string)value.Value;
				break;
			default:
				throw new NotImplementedException($"Unsupported type {nameof(ContactCustomExtensionColumn)}.{value.Column}");
		}
	}
}
