/*
 * Database entity whose only own field is a message identifier.
 */
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage.Entities
{
    public class FailedOutboxMessage : BaseDbEntity
    {
        public int MessageId { get; set; }
    }
}
