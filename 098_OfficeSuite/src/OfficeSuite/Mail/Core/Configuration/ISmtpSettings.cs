/*
 * Read-only SMTP setting with one flag that turns protocol logging on or off.
 */
namespace OfficeSuite.Mail.Core.Configuration;

public interface ISmtpSettings
{
    bool EnableSmtpProtocolLog { get; }
}
