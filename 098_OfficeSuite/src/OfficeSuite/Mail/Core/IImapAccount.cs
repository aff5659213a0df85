namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// A mail account that reads its mail over IMAP.
    /// </summary>
    public interface IImapAccount : IMailAccount
    {
    }
}
