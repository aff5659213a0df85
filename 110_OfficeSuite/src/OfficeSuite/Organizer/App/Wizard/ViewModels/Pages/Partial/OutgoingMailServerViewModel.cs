/*
 * Outgoing SMTP server form that starts on StartTlsWhenAvailable with port 587. When the user
 * changes the security type, it moves the port to 25 for no encryption and to 587 for any other
 * choice.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Partial
{
    public class OutgoingMailServerViewModel : MailServerViewModel
    {
        private const int SecureSmtpPort = 587;
        private const int NonSecureSmtpPort = 25;
        private const MailSecureSocketOptions DefaultOutgoingSecurityType = MailSecureSocketOptions.StartTlsWhenAvailable;
        private const int DefaultOutgoingPort = SecureSmtpPort;

        /// <summary>
        /// The base constructor runs first with StartTlsWhenAvailable. ResetData then sets the
        /// default port.
        /// </summary>
        public OutgoingMailServerViewModel(ILocalizationService localizationService) : base(localizationService, DefaultOutgoingSecurityType) // Default outgoing port and security type
        {
            this.ResetData();
        }

        public override void ResetData()
        {
            // The port is set before the base reset. The base reset then selects the default
            // security type, which is not None, so any port change it triggers also lands on 587.
            this.ServerPort = DefaultOutgoingPort;
            base.ResetData();
        }

        private void UpdateOutgoingPort()
        {
            // Choosing None gives 25, and choosing StartTls, SslTls or StartTlsWhenAvailable gives
            // 587, replacing whatever port the user typed.
            ServerPort = SecurityType.EnumValue == MailSecureSocketOptions.None /* None */ ? NonSecureSmtpPort : SecureSmtpPort;
        }

        protected override void SetDefaultSecurityTypePort()
        {
            this.UpdateOutgoingPort();
        }
    }
}
