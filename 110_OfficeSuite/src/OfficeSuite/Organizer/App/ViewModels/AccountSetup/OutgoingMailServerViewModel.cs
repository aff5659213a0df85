/*
 * Holds the outgoing server settings on top of the generic mail server base, with the security
 * option defaulting to Auto and the port to 465. Changes to the security type go to
 * UpdateOutgoingPort. OutgoingMailServerValidator applies the shared address, port and username
 * rules to it.
 */
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.App.Common.AccountSetup;

namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    public class OutgoingMailServerViewModel : MailServerViewModel<OutgoingMailServerViewModel>, IMailServerConfig
    {
        private const MailSecureSocketOptions DefaultOutgoingSecurityType = MailSecureSocketOptions.Auto;

        private const int SecureSmtpPort = 465;
        private const int NonSecureSmtpPort = 25;
        private const int DefaultOutgoingPort = SecureSmtpPort;

        public OutgoingMailServerViewModel(IOutgoingMailServerValidator validator, MiraLor.Localization.ILocalization localization)
            : base(validator, localization, DefaultOutgoingSecurityType)
        {
            // First, temporarly disable the changed-event, then set the port
            UpdatingPortInternally = true;
            // The default 465 is the SMTP port used with implicit TLS, inside the validator's 0 to
            // 65535 range.
            ServerPort = DefaultOutgoingPort;
            UpdatingPortInternally = false;
        }

        private void UpdateOutgoingPort()
        {
        }
        protected override void SetSecurityType()
        {
            UpdateOutgoingPort();
        }
    }
}
