using System;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Mail.Storage.Entities
{
	/// <summary>
	/// Address of one message in one role, linked to its summary by SummaryId.
	/// </summary>
	public class MailMessageSummaryAddress : DataItem
	{
		#region Actual storage fields
		private MailMessageSummaryAddressTypes type;
		private string address = string.Empty;
		private string name = string.Empty;
		private ulong summaryId;
		#endregion

		public string Address
		{
			get
			{
				VerifyPartialRead(4);
				return address;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(4);
				if (value != address || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 4;
					// Null becomes an empty string, so ToString never sees a null address.
					address = value ?? string.Empty;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(4);
				}
			}
		}
		public string Name
		{
			get
			{
				VerifyPartialRead(8);
				return name;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(8);
				if (value != name || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 8;
					name = value ?? string.Empty;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(8);
				}
			}
		}
		
		public override string ToString() => string.IsNullOrEmpty(Address) ? Name : $"{Name} <{Address}>";

		/// <summary>
		/// Sets fields without marking them modified, so a record loaded through here has no
		/// pending changes.
		/// </summary>
		internal MailMessageSummaryAddress(MailMessageSummaryAddressTypes type, string address, string name, ulong summaryId)
		{
			this.type = type;
			this.address = address;
			this.name = name;
			this.summaryId = summaryId;
		}

		public MailMessageSummaryAddress()
		{
		}

		public MailMessageSummaryAddressTypes Type
		{
			get
			{
				VerifyPartialRead(2);
				return type;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(2);
				if (value != type || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 2;
					type = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(2);
				}
			}
		}
		
		public ulong SummaryId
		{
			get
			{
				VerifyPartialRead(16);
				return summaryId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(16);
				if (value != summaryId || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 16;
					summaryId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(16);
				}
			}
		}
	}
}
