/*
 * Keeps failed outbox message ids as ulong values, with add, remove and list operations.
 */
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Interfaces
{
    public interface IFailedOutboxMessagesService
    {
        void AddFailedOutboxMessageId(ulong messageId);
        void RemoveFailedOutboxMessageId(ulong messageId);
        IEnumerable<ulong> GetAllFailedOutboxMessageIds();
    }
}
