/*
 * Builds the set of account configurations that one account is created from, using what the wizard
 * collected in its context. A mail configuration always comes first. It is followed by exactly one
 * calendar configuration and exactly one contacts configuration. Each of those is server-backed
 * when the wizard found host data and local otherwise. The signature service is asked once per
 * call, and its answer fills all three signature slots. OAuth from the wizard turns on
 * NoCredentials for mail unconditionally, and for calendar and contacts only where their host also
 * supports OAuth.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Organizer.App.Wizard.Services
{
    /// <summary>
    /// Turns what the wizard gathered into the configurations that the application creates (or reconfigures) the
    /// account from: the mail account always, the calendar and contacts accounts on the hosts that the wizard found, else on the device. New mail, replies and
    /// forwards start with the system's default signature.
    /// </summary>
    internal class AccountConfigurationContextFactory : IAccountConfigurationContextFactory
    {
        private readonly ISignatureService signatureService;

        public AccountConfigurationContextFactory(ISignatureService signatureService)
        {
            this.signatureService = signatureService;
        }

        public AccountConfigurationContext CreateAccountContext(AccountWizardContext context)
        {
            var personalData = context.MailPersonalData;
            // When there is no system default signature, the id falls back to 0. The same id is
            // then written to the new-mail, reply and forward slots below.
            ulong signatureId = signatureService.GetSystemDefaultSignature()?.Id ?? 0;
            var configurations = new List<IAccountConfiguration>
            {
                new MailAccountConfiguration
                {
                    // The explicit enum cast keeps the underlying number, so the mail account type
                    // matches the incoming server type by numeric value. The null-conditional
                    // chains leave usernames and passwords null when the credentials or either
                    // side of them are absent. ToList takes a copy of each excluded-certificate
                    // collection at the moment of the call.
                    MailSettings = context.MailSettings,
                    MailAccountType = (MailAccountType)context.MailSettings.IncomingSettings.ServerSettings.ServerType,
                    MailAddress = personalData.EmailAddress,
                    DisplayName = personalData.DisplayName,
                    IncomingUsername = personalData.Credentials?.IncomingCredentials?.Username,
                    IncomingPassword = personalData.Credentials?.IncomingCredentials?.Password,
                    IncomingRequiresAuthentication = context.MailSettings.IncomingSettings.RequiresAuthentication,
                    OutgoingUsername = personalData.Credentials?.OutgoingCredentials?.Username,
                    OutgoingPassword = personalData.Credentials?.OutgoingCredentials?.Password,
                    OutgoingRequiresAuthentication = context.MailSettings.OutgoingSettings.RequiresAuthentication,
                    ExcludedCertificatesPermanent = context.ExcludedCertificatesPermanent.ToList(),
                    ExcludedCertificatesSession = context.ExcludedCertificatesSession.ToList(),
                    NewMailSignatureId = signatureId,
                    ReplySignatureId = signatureId,
                    ForwardSignatureId = signatureId,
                    NoCredentials = context.IsOAuth
                }
            };

            // The calendar whose host the wizard found (a Microsoft 365 account's, on the mail's server), with the calendar
            // login that the wizard took.
            if (context.CalendarHostData != null)
            {
                // Calendar NoCredentials is true only when the host supports OAuth and the wizard
                // also used OAuth. With OAuth on an unsupported host, the username and password
                // are still passed and used.
                configurations.Add(new OfficeSuite.Calendar.Core.CalendarAccountConfiguration
                {
                    CalendarAccountType = context.CalendarHostData.ServerType,
                    Name = personalData.EmailAddress,
                    DisplayName = personalData.DisplayName,
                    Username = context.CalendarPersonalData.UserName,
                    Password = context.CalendarPersonalData.Password,
                    CalendarServerAddress = context.CalendarHostData.CalendarHost,
                    CalendarServersSupportsFolderCreation = context.CalendarHostData.SupportsFolderManipulation,
                    NoCredentials = context.CalendarHostData.SupportsOAuth && context.IsOAuth
                });
            }
            else
            {
                // No calendar host: the calendar is kept on the device, as the account migration's fallback.
                configurations.Add(new OfficeSuite.Calendar.Core.CalendarAccountConfiguration
                {
                    CalendarAccountType = OfficeSuite.Calendar.Common.Enums.CalendarAccountType.Local,
                    Name = personalData.EmailAddress,
                    DisplayName = personalData.EmailAddress,
                    CalendarServersSupportsFolderCreation = true
                });
            }

            // The contacts host's quirks and per-field limits are copied one-for-one from the
            // detected host data. The username comes from the wizard's separate contacts username.
            if (context.ContactsHostData != null)
            {
                var contactsHost = context.ContactsHostData;
                configurations.Add(new ContactsAccountConfiguration
                {
                    ContactsAccountType = contactsHost.ServerType,
                    Username = context.ContactsUsername,
                    Password = context.CalendarPersonalData.Password,
                    DisplayName = personalData.DisplayName,
                    ContactsServerAddress = contactsHost.ContactsHost,
                    SupportsFolderManipulation = contactsHost.SupportsFolderManipulation,
                    NeedsPurposeForAddress = contactsHost.NeedsPurposeForAddress,
                    NeedsPurposeForPhone = contactsHost.NeedsPurposeForPhone,
                    CustomInstantMessengerExtension = contactsHost.CustomInstantMessengerExtension,
                    ReadonlyFolders = contactsHost.ReadonlyFolders,
                    MaxEmailsCount = contactsHost.MaxEmailsCount,
                    MaxAddressesCount = contactsHost.MaxAddressesCount,
                    MaxPhonesCount = contactsHost.MaxPhonesCount,
                    NeedsVcfInUniqueIdentifier = contactsHost.NeedsVcfInUniqueIdentifier,
                    NoCredentials = contactsHost.SupportsOAuth && context.IsOAuth
                });
            }
            else
            {
                // The local contacts fallback carries no server, username or password. It is named
                // by the email address, and folder manipulation is allowed.
                configurations.Add(new ContactsAccountConfiguration
                {
                    ContactsAccountType = OfficeSuite.Contacts.Common.ContactsAccountType.Local,
                    DisplayName = personalData.EmailAddress,
                    SupportsFolderManipulation = true
                });
            }

            // The list always holds three entries, in this order: mail, then calendar, then
            // contacts. The wizard's OAuth result travels with the context alongside the display
            // name.
            return new AccountConfigurationContext(configurations)
            {
                DisplayName = personalData.DisplayName,
                OAuthResult = context.OAuthResult
            };
        }
    }
}
