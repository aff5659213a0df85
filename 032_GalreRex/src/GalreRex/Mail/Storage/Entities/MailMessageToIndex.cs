/*
 * A memberless subclass of IndexEntity, so all its data and behaviour are inherited.
 */
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Mail.Storage.Entities;

public class MailMessageToIndex : IndexEntity
{
}
