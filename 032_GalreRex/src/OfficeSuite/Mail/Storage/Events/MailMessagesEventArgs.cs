/*
 * Describes a message event: its type, the affected summaries and the names of updated properties.
 * Both collections start empty, not null.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Enums;
namespace OfficeSuite.Mail.Storage.Events;

public class MailMessagesEventArgs : EventArgs
{
    public MailMessageEventType EventType { get; set; }
    public IEnumerable<IMailMessageSummaryLight> Messages { get; set; } = new List<IMailMessageSummaryLight>();
    public HashSet<string> UpdatedProperties { get; set; } = [];
}
