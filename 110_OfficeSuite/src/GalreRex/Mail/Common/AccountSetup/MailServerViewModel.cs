/*
 * Base view model for one mail server's connection settings (address, port, security type and
 * credentials), checked by the injected validator and exposed as IMailServerConfig. Each setter
 * stores a value only when it differs and then raises PropertyChanged, and the constructor
 * subscribes a handler that sets Dirty on every such notification. The security choices are built
 * once from the described MailSecureSocketOptions values, localized, with the one matching the
 * default option preselected. Derived classes react to a new selection through SetSecurityType.
 * The port is held as an int where 0 means unset, and the UI sees it as a nullable double.
 */
using GalreRex.Framework;
using GalreRex.Framework.Wpf.Validation;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Wpf.ViewModels.AccountSetup;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GalreRex.Mail.Common.AccountSetup
{
    public abstract class MailServerViewModel<T> : BaseValidatedViewModel<T>, IMailServerConfig
        where T : BaseValidatedViewModel<T>, IMailServerConfig
    {
        private string serverAddress;

        private int serverPort;

        private EnumDescriptionMapping<MailSecureSocketOptions> securityType;

        private string username;

        private string password;

        /// <summary>
        /// Called by the SecurityType setter after the new value is stored and before the
        /// notification is raised, so the override already sees the new selection.
        /// </summary>
        protected abstract void SetSecurityType();

        public List<EnumDescriptionMapping<MailSecureSocketOptions>> SecurityTypes { get; private set; }

        /// <summary>
        /// While true, ServerPort changes do not set PortDirty, so a port set by code can be told
        /// apart from one the user typed.
        /// </summary>
        internal bool UpdatingPortInternally { get; set; }

        /// <summary>
        /// Set by any ServerPort change made while UpdatingPortInternally is false; nothing in this
        /// class clears it.
        /// </summary>
        internal bool PortDirty { get; set; }

        /// <summary>
        /// Set by the constructor's PropertyChanged handler and never cleared here; assigning it
        /// raises no notification itself.
        /// </summary>
        public bool Dirty { get; set; }

        public MailServerViewModel(IMailServerValidator validator, MiraLor.Localization.ILocalization localization, MailSecureSocketOptions defaultOption)
            : base(validator)
        {
            SecurityTypes = new List<EnumDescriptionMapping<MailSecureSocketOptions>>();
            InitSecurityTypes(localization);
            // First throws if defaultOption has no description, because only described values were
            // added to the list. The field is assigned directly, so SetSecurityType is not called
            // and nothing is raised during construction.
            this.securityType = SecurityTypes.First(secTypes => secTypes.EnumValue == defaultOption);

            // Subscribed only after the initial values are in place, so building the view model
            // does not mark it dirty.
            PropertyChanged += delegate(object sender, PropertyChangedEventArgs args)
            {
                Dirty = true;
            };
        }

        public string ServerAddress
        {
            get
            {
                return this.serverAddress;
            }
            set
            {
                if (value != this.serverAddress)
                {
                    this.serverAddress = value;
                    this.RaisePropertyChanged("ServerAddress");
                }
            }
        }

        /// <summary>
        /// A stored 0 is reported as null so the field shows empty for an unset port, and null is
        /// stored as 0. The int cast truncates fractions, e.g. 993.7 is stored as 993.
        /// </summary>
        public double? ServerPort
        {
            get
            {
                if (this.serverPort == 0)
                    return null;
                return this.serverPort;
            }
            set
            {
                if (value != this.serverPort)
                {
                    this.serverPort = value.HasValue ? (int)value.Value : 0;
                    if (!UpdatingPortInternally)
                        PortDirty = true;
                    this.RaisePropertyChanged("ServerPort");
                }
            }
        }

        public int ServerPortValue
        {
            get
            {
                return this.serverPort;
            }
        }

        /// <summary>
        /// Callers through the interface get the raw int, so an unset port comes back as 0 rather
        /// than null.
        /// </summary>
        int IMailServerConfig.ServerPort
        {
            get
            {
                return ServerPortValue;
            }
        }

        public string Username
        {
            get
            {
                return this.username;
            }
            set
            {
                if (value != this.username)
                {
                    this.username = value;
                    this.RaisePropertyChanged("Username");
                }
            }
        }

        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                if (value != this.password)
                {
                    this.password = value;
                    this.RaisePropertyChanged("Password");
                }
            }
        }

        public EnumDescriptionMapping<MailSecureSocketOptions> SecurityType
        {
            get
            {
                return this.securityType;
            }
            set
            {
                if (value != this.securityType)
                {
                    this.securityType = value;
                    this.SetSecurityType();
                    this.RaisePropertyChanged("SecurityType");
                }
            }
        }

        private void InitSecurityTypes(MiraLor.Localization.ILocalization localization)
        {
            // Values with no description are skipped and so can never be selected.
            var securityTypesList = typeof(MailSecureSocketOptions).GetEnumValues();
            foreach (MailSecureSocketOptions socketOption in securityTypesList)
            {
                var description = socketOption.GetDescription();
                if (!string.IsNullOrEmpty(description))
                {
                    var localizedDescription = localization.Localize(description);
                    var mapping = new EnumDescriptionMapping<MailSecureSocketOptions>(socketOption, localizedDescription);
                    SecurityTypes.Add(mapping);
                }
            }
        }
    }
}
