using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Smtp.Commands
{
    /// <summary>
    /// Sends the messages waiting in the account's outbox through its outbound spooler.
    /// </summary>
    public class SendOutboxMessagesCommand : ICommand
    {
    }
}
