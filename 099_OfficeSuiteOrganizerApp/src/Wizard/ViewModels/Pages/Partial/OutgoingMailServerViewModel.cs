/*
 * Handles the outgoing SMTP server form, which defaults to STARTTLS and maps each security type to
 * a default SMTP port. The constructor resets the data inside an internal update. This keeps the
 * starting port from counting as user-set and leaves Dirty false.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Partial
{
    public class OutgoingMailServerViewModel : MailServerViewModel
    {
        private const MailSecureSocketOptions DefaultOutgoingSecurityType =
            MailSecureSocketOptions.StartTls;

        private const int SecureSmtpPort = 587;
        private const int SslOnConnectSmtpPort = 465;
        private const int NonSecureSmtpPort = 25;

        public OutgoingMailServerViewModel(ILocalizationService localizationService) : base(
            localizationService,
            DefaultOutgoingSecurityType)
        {
            UpdatingInternally = true;
            ResetData();
            UpdatingInternally = false;
        }
        
        public override void ResetData()
        {
            base.ResetData();
        }

        protected override void SetDefaultSecurityTypePort()
        {
            // SslTlsOnConnect gets 465; every other choice except None gets 587.
            ServerPort = SecurityType.EnumValue == MailSecureSocketOptions.None
                ? NonSecureSmtpPort
                : SecurityType.EnumValue == MailSecureSocketOptions.SslTlsOnConnect
                    ? SslOnConnectSmtpPort
                    : SecureSmtpPort;
            // For example, if the user picks None, the port becomes 25, and the ServerPort setter
            // marks it as user-set. This base call then clears that mark, so the next
            // security-type choice still applies its own default.
            base.SetDefaultSecurityTypePort();
        }
    }
}
