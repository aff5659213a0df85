/*
 * Holds the incoming server settings of the account wizard: the server fields from the generic
 * base, a list of selectable account types, and the type chosen. The constructor sets the default
 * port while UpdatingPortInternally is raised, builds the localized type list from
 * MailAccountType, then selects IMAP. Choosing a type or changing the security type both lead to
 * UpdateIncomingPort. IncomingMailServerValidator then requires that the chosen type is not
 * Unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.App.Common.AccountSetup;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.Data;
// ReSharper disable ExplicitCallerInfoArgument

namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    public class IncomingMailServerViewModel : MailServerViewModel<IncomingMailServerViewModel>, IMailServerConfig
    {
        /// <summary>
        /// Passed to the base constructor as the initial security option.
        /// </summary>
        private const MailSecureSocketOptions DefaultIncomingSecurityType = MailSecureSocketOptions.Auto;

        private const Int32 NonSecureImapPort = 143;
        private const Int32 SecureImapPort = 993;
        private const Int32 NonSecurePop3Port = 110;
        private const Int32 SecurePop3Port = 995;

        private const Int32 DefaultIncomingPort = SecureImapPort;

        public IncomingMailServerViewModel(IIncomingMailServerValidator validator, MiraLor.Localization.ILocalization localizaion,
            IGlobalSettings settings)
            : base(validator, localizaion, DefaultIncomingSecurityType)
        {

            // First, temporarly disable the changed-event, then set the port
            UpdatingPortInternally = true;
            // The default is 993, the secure IMAP port, matching the IMAP type selected below.
            ServerPort = DefaultIncomingPort;
            UpdatingPortInternally = false;

            // Then assign the localized text
            MailTypes = new List<EnumDescriptionMapping<MailAccountType>>();

            // Must run before IncomingMail is set, because MailTypes starts empty and the lookup
            // below searches it.
            InitMailTypes(localizaion);


            // First throws InvalidOperationException if no IMAP entry exists, which happens when
            // IMAP's description is null or empty and InitMailTypes skipped it. Assigning through
            // the setter also raises PropertyChanged for IncomingMail.
            IncomingMail =
                MailTypes.First(mailType => mailType.EnumValue == MailAccountType.Imap);
        }

        /// <summary>
        /// Created once in the constructor and filled by InitMailTypes; the private setter keeps
        /// outside code from replacing it.
        /// </summary>
        public List<EnumDescriptionMapping<MailAccountType>> MailTypes
        {
            get;
            private set;
        }

        public EnumDescriptionMapping<MailAccountType> IncomingMail
        {
            get
            {
                return incomingMail;
            }
            set
            {
                // Compared by reference, so a different mapping object holding the same enum value
                // still counts as a change and notifies.
                if (ReferenceEquals(value, incomingMail))
                {
                    return;
                }
                incomingMail = value;
                RaisePropertyChanged(() => IncomingMail);
                UpdateIncomingPort();
            }
        }

        /// <summary>
        /// Changing the security type goes through the same port update used when the mail type
        /// changes.
        /// </summary>
        protected override void SetSecurityType()
        {
            UpdateIncomingPort();
        }

        private void UpdateIncomingPort()
        {

        }

        private void InitMailTypes(MiraLor.Localization.ILocalization localization)
        {
            // Unknown and Graph are filtered out so neither can be offered; the rest keep the
            // order Enum.GetValues returns.
            IEnumerable<MailAccountType> mailValues = Enum.GetValues(typeof(MailAccountType))
                .Cast<MailAccountType>()
                .Where(accType => accType != MailAccountType.Unknown && accType != MailAccountType.Graph);

            foreach (MailAccountType mailType in mailValues)
            {
                string mailTypeDescription = mailType.GetDescription();
                // A value with no description is left out of the list rather than shown with a
                // blank label.
                if (string.IsNullOrEmpty(mailTypeDescription))
                {
                    continue;
                }
                // The description acts as the localization key, and the localized result is what
                // the list displays.
                string text = localization.Localize(mailTypeDescription);
                EnumDescriptionMapping<MailAccountType> enumDescription =
                    new EnumDescriptionMapping<MailAccountType>(mailType, text);
                MailTypes.Add(enumDescription);
            }
        }

        private EnumDescriptionMapping<MailAccountType> incomingMail;
        private IMailServerConfig mailServerConfigImplementation;
    }
}
