namespace OfficeSuite.Mail.Core.Smtp
{
    /// <summary>
    /// The outbound spooler that sends an account's outbox over SMTP.
    /// </summary>
    public interface ISmtpSpooler : IOutboundSpooler
    {
    }
}
