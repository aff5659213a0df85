/*
 * Applies one column value to a contact card by casting the boxed value to the matching property's
 * type. Id and unlisted columns throw.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities;

public static class ContactCardEntityDataExtensions
{
	public static void Set(this ContactCard item, in ColumnValue<ContactCardColumn> value)
	{
		switch (value.Column)
		{
			case ContactCardColumn.Id:
				throw new InvalidOperationException("Setting ContactCardColumn.Id is forbidden.");
			case ContactCardColumn.ContactId:
				// A null or a boxed value of another numeric type fails to unbox to ulong and
				// throws.
				item.ContactId = (ulong)value.Value;
				break;
			case ContactCardColumn.Content:
				item.Content = (string)value.Value;
				break;
			case ContactCardColumn.Version:
				item.Version = (string)value.Value;
				break;
			default:
				throw new NotImplementedException($"Unsupported type {nameof(ContactCardColumn)}.{value.Column}");
		}
	}
}
