/*
 * Stores a queued operation as an entity id plus a key and value string, each behind a property
 * that takes part in the DataItem base's partial-read checks and modification-bit tracking.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Entities;

public class OperationQueueItem : DataItem
{
    private ulong entityId;
    private string key;
    private string value;

    /// <summary>
    /// Assigns the fields directly, so no modification bits are set and no partial-read flags are
    /// cleared.
    /// </summary>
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
			this.VerifyPartialRead((ulong)OperationQueueItemColumn.EntityId);
			return this.entityId;
		}
		set
		{
			base.OnBeforeSetterInvoked();
			bool isLoaded = base.IsPropertyLoaded((ulong)OperationQueueItemColumn.EntityId);
			// A write is recorded when the value changes or when the column was never loaded, so
			// even an equal value marks the column modified on an unloaded item.
			if (value != this.entityId || !isLoaded)
			{
				this.modificationBits |= (ulong)OperationQueueItemColumn.EntityId;
				this.entityId = value;
				if (!isLoaded)
				{
					// After its first assignment, the column no longer counts as partially read.
					base.ClearPartialReadFlag((ulong)OperationQueueItemColumn.EntityId);
				}
			}
		}
	}

	public string Key
	{
		get
		{
			this.VerifyPartialRead((ulong)OperationQueueItemColumn.Key);
			return this.key;
		}
		set
		{
			base.OnBeforeSetterInvoked();
			bool isLoaded = base.IsPropertyLoaded((ulong)OperationQueueItemColumn.Key);
			if (value != this.key || !isLoaded)
			{
				this.modificationBits |= (ulong)OperationQueueItemColumn.Key;
				this.key = value;
				if (!isLoaded)
				{
					base.ClearPartialReadFlag((ulong)OperationQueueItemColumn.Key);
				}
			}
		}
	}

	public string Value
	{
		get
		{
			this.VerifyPartialRead((ulong)OperationQueueItemColumn.Value);
			return this.value;
		}
		set
		{
			base.OnBeforeSetterInvoked();
			bool isLoaded = base.IsPropertyLoaded((ulong)OperationQueueItemColumn.Value);
			// Here value is the setter argument while this.value is the stored field, and != on
			// strings compares their contents.
			if (value != this.value || !isLoaded)
			{
				this.modificationBits |= (ulong)OperationQueueItemColumn.Value;
				this.value = value;
				if (!isLoaded)
				{
					base.ClearPartialReadFlag((ulong)OperationQueueItemColumn.Value);
				}
			}
		}
	}
}
