using OfficeSuite.Mail.Core.Interfaces;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core
{
	/// <summary>
	/// Keeps an in-memory list of outbox message ids whose sending failed, for this instance only.
	/// </summary>
	internal class FailedOutboxMessagesService : IFailedOutboxMessagesService
	{
		public void AddFailedOutboxMessageId(ulong messageId)
		{
			failedOutboxMessages.Add(messageId);
		}

		public void RemoveFailedOutboxMessageId(ulong messageId)
		{
			failedOutboxMessages.Remove(messageId);
		}

		public IEnumerable<ulong> GetAllFailedOutboxMessageIds()
		{
			return failedOutboxMessages;
		}

		/// <summary>
		/// Being a List, an id added twice is stored twice and Remove drops one copy; the getter
		/// returns this list itself.
		/// </summary>
		private List<ulong> failedOutboxMessages = new List<ulong>();
	}
}
