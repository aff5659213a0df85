/*
 * Stores one mail address row with a display name and a deleted flag, using DataItem's
 * partial-read checks and modification bits like the other entities. Address and Name never read
 * as null: the getters turn a null field into an empty string, and the setters store null as
 * empty.
 */
using OfficeSuite.Organizer.Data;
namespace OfficeSuite.Mail.Storage.Entities;

public class MailAddress : DataItem
{
	private string address;
	private string name;
	private bool isDeleted;

	public string Address
	{
		get
		{
			base.VerifyPartialRead(0x2);
			return this.address ?? string.Empty;
		}
		set
		{
			OnBeforeSetterInvoked();
			var isPropertyLoaded = IsPropertyLoaded((ulong)MailAddressColumn.Address);
			// Compares through the getter, so on a loaded column null and empty are the same
			// value, and setting one over the other changes nothing.
			var currentValue = Address;
			var newValue = value ?? string.Empty;
			if (currentValue != newValue || !isPropertyLoaded)
			{
				this.modificationBits |= 0x2ul;
				this.address = newValue;

				if (!isPropertyLoaded)
				{
				    this.ClearPartialReadFlag((ulong)MailAddressColumn.Address);
				}
			}
		}
	}

	public string Name
	{
		get
		{
			base.VerifyPartialRead(0x4);
			return this.name ?? string.Empty;
		}
		set
		{
			OnBeforeSetterInvoked();
			var isPropertyLoaded = IsPropertyLoaded((ulong)MailAddressColumn.Name);
			var currentValue = Name;
			var newValue = value ?? string.Empty;
			if (currentValue != newValue || !isPropertyLoaded)
			{
				this.modificationBits |= 0x4ul;
				this.name = newValue;

				if (!isPropertyLoaded)
				{
				    this.ClearPartialReadFlag((ulong)MailAddressColumn.Name);
				}
			}
		}
	}

    /// <summary>
    /// Sets the fields as given, with no modification bits; a null address or name passed here
    /// still reads back as empty.
    /// </summary>
    internal MailAddress(string address, string name, bool isDeleted)
    {
        this.address = address;
        this.name = name;
		this.isDeleted = isDeleted;
    }

    public MailAddress()
    {
    }

	public bool IsDeleted
	{
		get
		{
			base.VerifyPartialRead(0x8);
			return isDeleted;
		}
		set
		{
			OnBeforeSetterInvoked();
			var isPropertyLoaded = IsPropertyLoaded((ulong)MailAddressColumn.IsDeleted);
			if (value != isDeleted || !isPropertyLoaded)
			{
				modificationBits |= 0x8ul;
				isDeleted = value;

				if (!isPropertyLoaded)
				{
				    ClearPartialReadFlag((ulong)MailAddressColumn.IsDeleted);
				}
			}
		}
	}
}
