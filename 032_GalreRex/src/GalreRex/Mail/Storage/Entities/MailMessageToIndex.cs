using GalreRex.Organizer.Storage.Entities;

namespace GalreRex.Mail.Storage.Entities;

/// <summary>
/// All columns and behavior come from IndexEntity.
/// </summary>
public class MailMessageToIndex : IndexEntity
{
}
