/*
 * Copies one column value into a contact image, unboxing or casting it to the target property's
 * type. Id and unlisted columns raise exceptions.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities;

public static class ContactImageEntityDataExtensions
{
	public static void Set(this ContactImage item, in ColumnValue<ContactImageColumn> value)
	{
		switch (value.Column)
		{
			case ContactImageColumn.Id:
				throw new InvalidOperationException("Setting ContactImageColumn.Id is forbidden.");
			case ContactImageColumn.ContactId:
				item.ContactId = (ulong)value.Value;
				break;
			case ContactImageColumn.Content:
				item.Content = (string)value.Value;
				break;
			case ContactImageColumn.Extension:
				item.Extension = (string)value.Value;
				break;
			case ContactImageColumn.IsEmbedded:
				// Unboxing to bool throws for null or for any other boxed type, such as an integer
				// 0 or 1.
				item.IsEmbedded = (bool)value.Value;
				break;
			default:
				throw new NotImplementedException($"Unsupported type {nameof(ContactImageColumn)}.{value.Column}");
		}
	}
}
