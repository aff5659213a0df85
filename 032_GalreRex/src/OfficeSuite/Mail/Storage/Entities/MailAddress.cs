using OfficeSuite.Organizer.Data;
namespace OfficeSuite.Mail.Storage.Entities;

/// <summary>
/// Null is never stored for Address or Name: reads return empty and writes turn null into empty.
/// </summary>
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
			var isPropertyLoaded = IsPropertyLoaded(2);
			// Compares against the getter's normalised value, so writing null over an empty value
			// does not count as a change.
			var currentValue = Address;
			var newValue = value ?? string.Empty;
			if (currentValue != newValue || !isPropertyLoaded)
			{
				this.modificationBits |= 0x2ul;
				this.address = newValue;

				if (!isPropertyLoaded)
				{
				    this.ClearPartialReadFlag(2);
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
			var isPropertyLoaded = IsPropertyLoaded(4);
			var currentValue = Name;
			var newValue = value ?? string.Empty;
			if (currentValue != newValue || !isPropertyLoaded)
			{
				this.modificationBits |= 0x4ul;
				this.name = newValue;

				if (!isPropertyLoaded)
				{
				    this.ClearPartialReadFlag(4);
				}
			}
		}
	}

    /// <summary>
    /// Fields are set directly, so a null given here is still read back as empty.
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
			var isPropertyLoaded = IsPropertyLoaded(8);
			if (value != isDeleted || !isPropertyLoaded)
			{
				modificationBits |= 0x8ul;
				isDeleted = value;

				if (!isPropertyLoaded)
				{
				    ClearPartialReadFlag(8);
				}
			}
		}
	}
}
