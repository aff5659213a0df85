/*
 * Base view model for one mail server form in the account wizard, holding the address, port, user
 * name, password, OAuth choice and security type. Each settable field goes through ValidateAndSet,
 * with a rule registered in the constructor, and any property change marks the model Dirty.
 * Changing the security type lets the subclass pick a matching port through
 * SetDefaultSecurityTypePort. That port reset is skipped while UpdatingInternally is set, so code
 * can load saved values without it. The security drop-down is built once, from a fixed option
 * order with localized names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Validation;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Partial
{
    public abstract class MailServerViewModel : ValidatableBase, IMailServerConfig
    {
        protected readonly ILocalizationService localizationService;
        /// <summary>
        /// While this is true, security type changes keep the current port instead of applying the
        /// subclass default.
        /// </summary>
        private bool updatinginternally = false;

        private string serverAddress;
        private int serverPort;
        private string username;
        private string password;
        private bool isOAuth;
        EnumDescriptionMapping<MailSecureSocketOptions> securityType;
        private readonly MailSecureSocketOptions defaultSecurityOption;

        internal bool UpdatingInternally
        {
            get => updatinginternally;
            set
            {
                updatinginternally = value;
                // Dirty is cleared when the flag is switched either way, so edits made while
                // loading don't count once the flag is turned off.
                Dirty = false;
            }
        }

        public MailServerViewModel(ILocalizationService localizationService, MailSecureSocketOptions defaultOption)
        {
            this.localizationService = localizationService;
            this.defaultSecurityOption = defaultOption;
            this.SecurityTypes = new List<EnumDescriptionMapping<MailSecureSocketOptions>>();
            this.InitSecurityTypes(localizationService);
            // Sets the field directly rather than the property, so the abstract
            // SetDefaultSecurityTypePort is not called before the subclass constructor has run.
            // The default option must be in orderedSocketOptions with a non-empty description, or
            // First throws.
            this.securityType = this.SecurityTypes.First(secTypes => secTypes.EnumValue == defaultOption);

            // Every PropertyChanged sets Dirty, including those raised during internal updates.
            // Switching UpdatingInternally is the way to clear it.
            this.PropertyChanged += (sender, args) => this.Dirty = true;

            // Rules are keyed by property name. The Password rule depends on IsOAuth, which is why
            // the IsOAuth setter revalidates Password.
            this.ValidationRules[nameof(ServerAddress)] = this.ValidateNonEmptyString;
            this.ValidationRules[nameof(ServerPort)] = this.ValidateServerPort;
            this.ValidationRules[nameof(Username)] = this.ValidateNonEmptyString;
            this.ValidationRules[nameof(Password)] = this.ValidateNonEmptyStringUnlessOAuth;
        }

        /// <summary>
        /// The security type is reset to the default option passed to the constructor. The port
        /// is left as it is unless a subclass resets it.
        /// </summary>
        public virtual void ResetData()
        {
            this.ServerAddress = null;
            // This goes through the SecurityType setter, so when the type actually changes and
            // UpdatingInternally is false, the subclass port default is applied too. If the
            // default is already selected, First returns the same list instance and the setter
            // returns early.
            this.SecurityType = this.SecurityTypes.First(secTypes => secTypes.EnumValue == this.defaultSecurityOption);
            this.Username = null;
            this.Password = null;
        }

        private IEnumerable<ValidationResult> ValidateServerPort(object arg)
        {
            // Accepts any value whose text parses as an unsigned 16-bit number, 0 to 65535. Null,
            // negative or larger values give the InvalidPort error.
            if (!ushort.TryParse(arg?.ToString(), out _))
                yield return this.localizationService.CreateValidationError("InvalidPort");
        }

        private IEnumerable<ValidationResult> ValidateNonEmptyString(object value)
        {
            // Non-string values fail just like empty strings. Whitespace-only text passes, because
            // only null and empty are checked.
            if (!(value is string stringValue) || string.IsNullOrEmpty(stringValue))
                yield return this.localizationService.CreateValidationError("FieldRequired");
        }

        private IEnumerable<ValidationResult> ValidateNonEmptyStringUnlessOAuth(object value)
        {
            var stringValue = value as string;
            
            // When IsOAuth is set, any password passes, including null.
            if (!IsOAuth && string.IsNullOrEmpty(stringValue))
                yield return this.localizationService.CreateValidationError("FieldRequired");
        }

        #region Init security type
        /// <summary>
        /// This order fixes the order of the drop-down.
        /// </summary>
        private readonly MailSecureSocketOptions[] orderedSocketOptions =
        {
            MailSecureSocketOptions.None,
            MailSecureSocketOptions.StartTls,
            MailSecureSocketOptions.SslTls,
            MailSecureSocketOptions.StartTlsWhenAvailable
        };

        protected abstract void SetDefaultSecurityTypePort();

        private void InitSecurityTypes(ILocalizationService localization)
        {
            foreach (var socketOption in orderedSocketOptions)
            {
                // get enum desc
                var description = socketOption.GetDescription();

                // skip unknown options
                if (string.IsNullOrEmpty(description))
                    continue;

                // localize desc
                var localizedDesc = localization.Localize(description);

                // create new enum desc
                var securityTypeEnumDescription = new EnumDescriptionMapping<MailSecureSocketOptions>(socketOption, localizedDesc);

                // add to dict
                this.SecurityTypes.Add(securityTypeEnumDescription);
            }
        }
        #endregion

        #region IMailServerConfig
        public List<EnumDescriptionMapping<MailSecureSocketOptions>> SecurityTypes { get; private set; }

        public bool Dirty { get; set; }

        public string ServerAddress
        {
            get => this.serverAddress;
            set => this.ValidateAndSet(ref this.serverAddress, value);
        }

        public int? ServerPort
        {
            // 0 stands for "no port", so the bound property shows an empty field instead of 0.
            // Setting null stores 0 again.
            get => serverPort != 0 ? serverPort : (int?) null;
            set
            {
                if (value == null) value = 0;
                this.ValidateAndSet(ref this.serverPort, value.Value);
            }
        }

        /// <summary>
        /// Raw value for IMailServerConfig, which receives 0 rather than null when no port is set.
        /// </summary>
        public int ServerPortValue => serverPort;

        int IMailServerConfig.ServerPort => this.ServerPortValue;

        public string Username
        {
            get => this.username;
            set => this.ValidateAndSet(ref this.username, value);
        }

        public string Password
        {
            get => this.password;
            set => this.ValidateAndSet(ref this.password, value);
        }

        public bool IsOAuth
        {
            get => this.isOAuth;
            set
            {
                this.isOAuth = value;
                this.Validate(nameof(Password)); // if IsOAuth changes, Password validation changes, so we need to validate Password after the change
            }
        }
        public EnumDescriptionMapping<MailSecureSocketOptions> SecurityType
        {
            get => this.securityType;
            set
            {
                // An unchanged selection returns early, so it causes neither a port reset nor a
                // PropertyChanged.
                if (value == this.securityType)
                    return;
                
                this.securityType = value;

                if (!this.UpdatingInternally)
                    this.SetDefaultSecurityTypePort();

                this.RaisePropertyChanged(nameof(SecurityType));
            }
        }
        #endregion
    }
}
