/*
 * Sets one field of a contact instant-messenger entry from a column value by casting the boxed
 * value to the property's type. Id and unlisted columns are rejected with exceptions.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities;

public static class ContactInstantMessengerEntityDataExtensions
{
	public static void Set(this ContactInstantMessenger item, in ColumnValue<ContactInstantMessengerColumn> value)
	{
		switch (value.Column)
		{
			case ContactInstantMessengerColumn.Id:
				throw new InvalidOperationException("Setting ContactInstantMessengerColumn.Id is forbidden.");
			case ContactInstantMessengerColumn.ContactId:
				// The owning contact id must be boxed as ulong. Any other boxed type, or null,
				// throws during unboxing.
				item.ContactId = (ulong)value.Value;
				break;
			case ContactInstantMessengerColumn.DisplayName:
				item.DisplayName = (string)value.Value;
				break;
			case ContactInstantMessengerColumn.Uin:
				item.Uin = (string)value.Value;
				break;
			case ContactInstantMessengerColumn.Purpose:
				item.Purpose = (string)value.Value;
				break;
			default:
				throw new NotImplementedException($"Unsupported type {nameof(ContactInstantMessengerColumn)}.{value.Column}");
		}
	}
}
