/*
 * Applies one column value to a contact address object, so storage code can update a single field
 * by naming its column. Each case casts the boxed value to the property's type and assigns it.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities;

public static class ContactAddressEntityDataExtensions
{
	public static void Set(this ContactAddress item, in ColumnValue<ContactAddressColumn> value)
	{
		switch (value.Column)
		{
			case ContactAddressColumn.Id:
				// The identifier cannot be changed through this path. An attempt fails at once
				// instead of overwriting the key.
				throw new InvalidOperationException("Setting ContactAddressColumn.Id is forbidden.");
			case ContactAddressColumn.ContactId:
				// Unboxing needs the exact boxed type. A boxed long here throws
				// InvalidCastException, and so does a null.
				item.ContactId = (ulong)value.Value;
				break;
			case ContactAddressColumn.MailingName:
				item.MailingName = (string)value.Value;
				break;
			case ContactAddressColumn.Street:
				item.Street = (string)value.Value;
				break;
			case ContactAddressColumn.City:
				item.City = (string)value.Value;
				break;
			case ContactAddressColumn.County:
				item.County = (string)value.Value;
				break;
			case ContactAddressColumn.Country:
				item.Country = (string)value.Value;
				break;
			case ContactAddressColumn.Zip:
				item.Zip = (string)value.Value;
				break;
			case ContactAddressColumn.Purpose:
				item.Purpose = (string)value.Value;
				break;
			case ContactAddressColumn.ExtendedAddress:
				item.ExtendedAddress = (string)value.Value;
				break;
			case ContactAddressColumn.GEO:
				item.GEO = (string)value.Value;
				break;
			case ContactAddressColumn.Preference:
				item.Preference = (int)value.Value;
				break;
			default:
				// Any column without a case above ends here, so a new address column needs its own
				// case.
				throw new NotImplementedException($"Unsupported type {nameof(ContactAddressColumn)}.{value.Column}");
		}
	}
}
