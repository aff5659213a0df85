/*
 * Holds one address entry of a mail summary: its role Type, the Address and display Name, and the
 * SummaryId it belongs to. Each property checks partial loading when read and records per-column
 * changes in modificationBits when written, keyed by MailMessageSummaryAddressColumn.
 * MailMessageSummary filters lists of these by Type to build its From, To, Cc and other address
 * views.
 */
using System;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Mail.Storage.Entities
{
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
				VerifyPartialRead((ulong)MailMessageSummaryAddressColumn.Address);
				return address;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryAddressColumn.Address);
				if (value != address || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryAddressColumn.Address;
					// As with the summary's text fields, null is stored as string.Empty, and
					// setting null over "" still marks the column modified.
					address = value ?? string.Empty;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryAddressColumn.Address);
				}
			}
		}
		public string Name
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryAddressColumn.Name);
				return name;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryAddressColumn.Name);
				if (value != name || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryAddressColumn.Name;
					name = value ?? string.Empty;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryAddressColumn.Name);
				}
			}
		}
		
		/// <summary>
		/// For Name N and Address A this yields "N &lt;A&gt;"; an empty or null Address yields just
		/// N. Both getters run the partial-read check.
		/// </summary>
		public override string ToString() => string.IsNullOrEmpty(Address) ? Name : $"{Name} <{Address}>";

		/// <summary>
		/// Assigns the fields without the setters, so a null address or name is stored as null and
		/// no change is recorded.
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
				VerifyPartialRead((ulong)MailMessageSummaryAddressColumn.Type);
				return type;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryAddressColumn.Type);
				// An enum and a ulong have no null to map; only the loaded check and the value
				// comparison decide whether the column is marked modified.
				if (value != type || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryAddressColumn.Type;
					type = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryAddressColumn.Type);
				}
			}
		}
		
		public ulong SummaryId
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryAddressColumn.SummaryId);
				return summaryId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryAddressColumn.SummaryId);
				if (value != summaryId || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryAddressColumn.SummaryId;
					summaryId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryAddressColumn.SummaryId);
				}
			}
		}
	}
}
