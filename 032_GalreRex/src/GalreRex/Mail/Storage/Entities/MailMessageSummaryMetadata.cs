using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Mail.Storage.Entities
{
	/// <summary>
	/// Key/value pair attached to the entity with the given EntityId.
	/// </summary>
	public class MailMessageSummaryMetadata : DataItem, IEntityMetadata
	{
		#region Actual storage fields
		private ulong entityId;
		private string key = string.Empty;
		private string value = string.Empty;
		#endregion

		public string Key
		{
			get
			{
				VerifyPartialRead(2);
				return key;
			}
			set
			{
				OnBeforeSetterInvoked();
				bool isPropertyLoaded = IsPropertyLoaded(2);
				// A null key is ignored: the old value stays and no change is recorded, so Key
				// never becomes null through this setter.
				if (value != null)
				{
					if (value != key || !isPropertyLoaded)
					{
						modificationBits = modificationBits | 2;
						key = value;
						if (!isPropertyLoaded)
							ClearPartialReadFlag(2);
					}
				}
			}
		}
		public string Value
		{
			get
			{
				VerifyPartialRead(4);
				return value;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(4);
				// Within this setter, plain "value" is the argument and "this.value" is the field;
				// a null argument is ignored, just as for Key.
				if (value != null)
				{
					if (value != this.value || !isPropertyLoaded)
					{
						modificationBits = modificationBits | 4;
						this.value = value;
						if (!isPropertyLoaded)
							ClearPartialReadFlag(4);
					}
				}
			}
		}

		internal MailMessageSummaryMetadata(string key, string value, ulong entityId)
		{
			this.key = key;
			this.value = value;
			this.entityId = entityId;
		}

		public MailMessageSummaryMetadata()
		{
		}

		public ulong EntityId
		{
			get
			{
				VerifyPartialRead(8);
				return entityId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(8);
				if (value != entityId || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 8;
					entityId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(8);
				}
			}
		}
	}
}
