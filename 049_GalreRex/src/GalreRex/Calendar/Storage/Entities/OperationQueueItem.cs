using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Entities;

/// <summary>
/// Each property owns one bit: EntityId 2, Key 4, Value 8, used by the getter check and the
/// modification mask.
/// </summary>
public class OperationQueueItem : DataItem
{
    private ulong entityId;
    private string key;
    private string value;

    internal OperationQueueItem(ulong entityId, string key, string value)
    {
        this.entityId = entityId;
        this.key = key;
        this.value = value;
    }

    public OperationQueueItem()
	{
	}

	public ulong EntityId
	{
		get
		{
			this.VerifyPartialRead(2UL);
			return this.entityId;
		}
		set
		{
			base.OnBeforeSetterInvoked();
			bool isLoaded = base.IsPropertyLoaded(2UL);
			// An unchanged value still counts as modified when the property was not loaded, so
			// assigning it also marks it loaded.
			if (value != this.entityId || !isLoaded)
			{
				this.modificationBits |= 2UL;
				this.entityId = value;
				if (!isLoaded)
				{
					base.ClearPartialReadFlag(2UL);
				}
			}
		}
	}

	public string Key
	{
		get
		{
			this.VerifyPartialRead(4UL);
			return this.key;
		}
		set
		{
			base.OnBeforeSetterInvoked();
			bool isLoaded = base.IsPropertyLoaded(4UL);
			if (value != this.key || !isLoaded)
			{
				this.modificationBits |= 4UL;
				this.key = value;
				if (!isLoaded)
				{
					base.ClearPartialReadFlag(4UL);
				}
			}
		}
	}

	public string Value
	{
		get
		{
			this.VerifyPartialRead(8UL);
			return this.value;
		}
		set
		{
			base.OnBeforeSetterInvoked();
			bool isLoaded = base.IsPropertyLoaded(8UL);
			if (value != this.value || !isLoaded)
			{
				this.modificationBits |= 8UL;
				this.value = value;
				if (!isLoaded)
				{
					base.ClearPartialReadFlag(8UL);
				}
			}
		}
	}
}
