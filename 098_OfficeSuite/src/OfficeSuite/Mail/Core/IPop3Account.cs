namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// A mail account that reads its mail over POP3.
    /// </summary>
    public interface IPop3Account : IMailAccount
    {
    }
}
