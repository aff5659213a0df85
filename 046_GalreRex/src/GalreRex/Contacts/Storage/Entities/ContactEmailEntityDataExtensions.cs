/*
 * Writes one column value into a contact email entry by casting the boxed value to the property's
 * type. Writing Id, or any unlisted column, throws.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities;

public static class ContactEmailEntityDataExtensions
{
	public static void Set(this ContactEmail item, in ColumnValue<ContactEmailColumn> value)
	{
		switch (value.Column)
		{
			case ContactEmailColumn.Id:
				throw new InvalidOperationException("Setting ContactEmailColumn.Id is forbidden.");
			case ContactEmailColumn.ContactId:
				item.ContactId = (ulong)value.Value;
				break;
			case ContactEmailColumn.Email:
				item.Email = (string)value.Value;
				break;
			case ContactEmailColumn.Purpose:
				item.Purpose = (string)value.Value;
				break;
			case ContactEmailColumn.Preference:
				// The preference must arrive boxed as int. A boxed long or short fails to unbox
				// and throws.
				item.Preference = (int)value.Value;
				break;
			default:
				throw new NotImplementedException($"Unsupported type {nameof(ContactEmailColumn)}.{value.Column}");
		}
	}
}
