/*
 * Incoming-server part of the mail setup form. It offers a choice of account types built from the
 * MailAccountType values other than UNKNOWN and SMTP that have a description, and it keeps the
 * server port matched to that type and the chosen security option. Changing the incoming type
 * updates the port unless UpdatingInternally is set. The base class's SetDefaultSecurityTypePort
 * hook does the same update for security changes. The constructor fills the type list, registers
 * the IncomingMail validation rule and resets to IMAP on port 993.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Partial
{
    public class IncomingMailServerViewModel : MailServerViewModel
    {
        private const MailSecureSocketOptions DefaultIncomingSecurityType = MailSecureSocketOptions.SSL_TLS;
        private const int NonSecureImapPort = 143;
        private const int SecureImapPort = 993;
        private const int NonSecurePop3Port = 110;
        private const int SecurePop3Port = 995;
        /// <summary>
        /// Equals the secure IMAP port, which matches the defaults of IMAP with SSL_TLS.
        /// </summary>
        private const int DefaultIncomingPort = 993;

        private EnumDescriptionMapping<MailAccountType> incomingMail;

        public IncomingMailServerViewModel(ILocalizationService localizaionService) : base(localizaionService, DefaultIncomingSecurityType)
        {
            MailTypes = new List<EnumDescriptionMapping<MailAccountType>>();

            // The list must be filled before ResetData, which searches it for the IMAP entry.
            InitMailTypes(localizaionService);
            // The rule is registered under the property's name as a string literal, so renaming
            // IncomingMail means changing this key too.
            ValidationRules["IncomingMail"] = ValidateIncomingMail;
            ResetData();
        }

        public override void ResetData()
        {
            //SET IMAP as default
            IncomingMail = MailTypes.First(mailType => mailType.EnumValue == MailAccountType.IMAP);

            // Setting default port before setting base values to avoid trigger of setting custom port
            ServerPort = DefaultIncomingPort;

            base.ResetData();
        }

        private IEnumerable<ValidationResult> ValidateIncomingMail(object arg)
        {
            // A null value, a value of another type, or the UNKNOWN type all yield one
            // FieldRequired error.
            if (!(arg is EnumDescriptionMapping<MailAccountType> mapping) || mapping.EnumValue == MailAccountType.UNKNOWN)
            {
                yield return localizationService.CreateValidationError("FieldRequired");
            }
        }

        public List<EnumDescriptionMapping<MailAccountType>> MailTypes { get; private set; }

        public EnumDescriptionMapping<MailAccountType> IncomingMail
        {
            get => incomingMail;
            set
            {
                // Setting the same mapping again raises no notification and leaves the port alone.
                if (value != incomingMail)
                {
                    incomingMail = value;
                    RaisePropertyChanged(nameof(IncomingMail));

                    if (!this.UpdatingInternally)
                    {
                        UpdateIncomingPort();
                    }
                }
            }
        }

#region Private methods

        protected override void SetDefaultSecurityTypePort()
        {
            UpdateIncomingPort();
        }

        /// <summary>
        /// Any type other than IMAP takes the POP3 ports, and any security option other than None
        /// takes the secure port. For example, POP3 with None gives 110, and IMAP with SSL_TLS
        /// gives 993.
        /// </summary>
        private void UpdateIncomingPort()
        {
            if (SecurityType.EnumValue == MailSecureSocketOptions.None)
            {
                ServerPort = IncomingMail.EnumValue == MailAccountType.IMAP ? NonSecureImapPort : NonSecurePop3Port;
            }
            else
            {
                ServerPort = IncomingMail.EnumValue == MailAccountType.IMAP ? SecureImapPort : SecurePop3Port;
            }
        }

        private void InitMailTypes(ILocalizationService localization)
        {
            var allMailTypes = Enum.GetValues(typeof(MailAccountType)).Cast<MailAccountType>()
                .Where(accType => accType != MailAccountType.UNKNOWN && accType != MailAccountType.SMTP);

            foreach (MailAccountType mailType in allMailTypes)
            {
                string description = mailType.GetDescription();
                // Types with no description are skipped, so the user cannot select them.
                if (!string.IsNullOrEmpty(description))
                {
                    string typeName = localization.Localize(description);
                    EnumDescriptionMapping<MailAccountType> map = new EnumDescriptionMapping<MailAccountType>(mailType, typeName);
                    MailTypes.Add(map);
                }
            }
        }
        #endregion
    }
}
