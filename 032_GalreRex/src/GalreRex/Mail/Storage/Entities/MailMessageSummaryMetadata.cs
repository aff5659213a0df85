/*
 * Stores one key/value pair attached to an entity by EntityId. Its properties check partial
 * loading when read and record per-column changes when written, keyed by
 * MailMessageSummaryMetadataColumn. Key and Value differ from the other entities here: they ignore
 * a null write instead of mapping it to empty.
 */
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Mail.Storage.Entities
{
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
				VerifyPartialRead((ulong)MailMessageSummaryMetadataColumn.Key);
				return key;
			}
			set
			{
				OnBeforeSetterInvoked();
				bool isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryMetadataColumn.Key);
				// A null Key is dropped entirely: the stored key stays as it was, no modification
				// bit is set and the partial-read flag is not cleared, even for an unloaded
				// column.
				if (value != null)
				{
					if (value != key || !isPropertyLoaded)
					{
						modificationBits = modificationBits | (ulong)MailMessageSummaryMetadataColumn.Key;
						key = value;
						if (!isPropertyLoaded)
							ClearPartialReadFlag((ulong)MailMessageSummaryMetadataColumn.Key);
					}
				}
			}
		}
		public string Value
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryMetadataColumn.Value);
				// Inside a getter there is no implicit value parameter, so this returns the field.
				return value;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryMetadataColumn.Value);
				// Here value is the setter parameter and this.value is the field. A null write is
				// ignored, as for Key.
				if (value != null)
				{
					if (value != this.value || !isPropertyLoaded)
					{
						modificationBits = modificationBits | (ulong)MailMessageSummaryMetadataColumn.Value;
						this.value = value;
						if (!isPropertyLoaded)
							ClearPartialReadFlag((ulong)MailMessageSummaryMetadataColumn.Value);
					}
				}
			}
		}

		/// <summary>
		/// Bypasses the setters, so null key or value arguments are stored as given and no change
		/// is recorded.
		/// </summary>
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
				VerifyPartialRead((ulong)MailMessageSummaryMetadataColumn.EntityId);
				return entityId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryMetadataColumn.EntityId);
				if (value != entityId || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryMetadataColumn.EntityId;
					entityId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryMetadataColumn.EntityId);
				}
			}
		}
	}
}
