/*
 * Holds one mail server's form state: address, port, credentials, OAuth flag and security type.
 * Each field has a validation rule keyed by its property name. When the security type changes, the
 * port is reset through SetDefaultSecurityTypePort, which subclasses override to supply the port.
 * That reset is skipped if the user already typed a port. UpdatingInternally marks changes made by
 * code rather than by the user, and clears Dirty when it is entered and again when it is left. Any
 * other property change marks the form Dirty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.App.Extensions;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Validation;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Partial
{
    public abstract class MailServerViewModel : ValidatableBase, IMailServerConfig
    {
        protected readonly ILocalizationService localizationService;
        private readonly MailSecureSocketOptions defaultSecurityType;
        
        private bool updatinginternally;
        private string serverAddress;
        private int serverPort;

        private string username;
        private string password;
        private bool isOAuth;

        /// <summary>
        /// Starts as true, so the username and password are required until authentication is
        /// switched off.
        /// </summary>
        private bool requiresAuthentication = true;

        /// <summary>
        /// Sets the order of entries in SecurityTypes. Any option whose description is empty is
        /// left out.
        /// </summary>
        private readonly MailSecureSocketOptions[] orderedSocketOptions =
        {
            MailSecureSocketOptions.None,
            MailSecureSocketOptions.Auto,
            MailSecureSocketOptions.SslTlsOnConnect,
            MailSecureSocketOptions.StartTls,
        };

        private EnumDescriptionMapping<MailSecureSocketOptions> securityType;

        public MailServerViewModel(
            ILocalizationService localizationService,
            MailSecureSocketOptions defaultSecurityType)
        {
            this.localizationService = localizationService;
            this.defaultSecurityType = defaultSecurityType;

            SecurityTypes = [];
            
            InitSecurityTypes(localizationService);

            // First throws InvalidOperationException if the default type is missing from
            // SecurityTypes. The default must therefore be one of the ordered options and must
            // have a non-empty description.
            securityType =
                SecurityTypes.First(secTypes => secTypes.EnumValue == defaultSecurityType);

            // Every raised property change sets Dirty, including changes made while
            // UpdatingInternally is on. Such changes are cleared only because leaving the flag
            // also clears Dirty.
            PropertyChanged += (sender, args) => { Dirty = true; };

            ValidationRules[nameof(ServerAddress)] = ValidateNonEmptyString;
            ValidationRules[nameof(ServerPort)] = ValidateServerPort;
            ValidationRules[nameof(Username)] = ValidateNonEmptyStringUnlessNonAuthenticatable;
            ValidationRules[nameof(Password)] = ValidateNonEmptyStringUnlessOAuthOrNonAuthenticatable;
        }

        public bool RequiresAuthentication
        {
            get => requiresAuthentication;
            set
            {
                // The username and password rules depend on this flag, so both are revalidated
                // when it actually changes.
                if (this.SetProperty(ref requiresAuthentication, value))
                {
                    Validate(nameof(Username));
                    Validate(nameof(Password));
                }
            }
        }

        internal bool UpdatingInternally
        {
            get => updatinginternally;
            set
            {
                updatinginternally = value;
                // Dirty is cleared on both the true and false assignments. For example,
                // OutgoingMailServerViewModel sets the flag, resets the form, then clears the
                // flag, so the object ends construction with Dirty false.
                Dirty = false;
            }
        }

        /// <summary>
        /// The user-set mark is cleared first, so a changed security type reapplies its default
        /// port. The explicit SetDefaultSecurityTypePort call then covers the case where the type
        /// was already the default and SetProperty reported no change.
        /// </summary>
        public virtual void ResetData()
        {
            IsServerPortSetByUser = false;
            ServerAddress = null;
            SetDefaultSecurityType();
            SetDefaultSecurityTypePort();
            Username = null;
            Password = null;
        }

        public void Validate()
        {
            RunValidation = true;
        }

        private void SetDefaultSecurityType()
        {
            SecurityType = SecurityTypes.First(x => x.EnumValue == defaultSecurityType);
        }

        private IEnumerable<ValidationResult> ValidateServerPort(object arg)
        {
            // The value's text must parse as an unsigned 16-bit number. A null value fails, and so
            // does 70000.
            if (!ushort.TryParse(arg?.ToString(), out _))
            {
                yield return new ValidationResult(OfficeStrings.InvalidPort);
            }
        }

        private IEnumerable<ValidationResult> ValidateNonEmptyString(object value)
        {
            if (value is not string str || string.IsNullOrEmpty(str))
            {
                yield return new ValidationResult(OfficeStrings.FieldRequired);
            }
        }

        private IEnumerable<ValidationResult> ValidateNonEmptyStringUnlessOAuthOrNonAuthenticatable(
            object value)
        {
            // The password is required only when OAuth is off and the server requires
            // authentication.
            if (!IsOAuth && RequiresAuthentication && string.IsNullOrEmpty(value as string))
            {
                yield return new ValidationResult(OfficeStrings.FieldRequired);
            }
        }

        protected IEnumerable<ValidationResult> ValidateNonEmptyStringUnlessNonAuthenticatable(
            object value)
        {
            if (RequiresAuthentication && string.IsNullOrEmpty(value as string))
            {
                yield return new ValidationResult(OfficeStrings.FieldRequired);
            }
        }

        public List<EnumDescriptionMapping<MailSecureSocketOptions>> SecurityTypes { get; private set; }

        public bool Dirty { get; set; }

        public string ServerAddress
        {
            get => serverAddress;
            set => ValidateAndSet(ref serverAddress, value);
        }

        protected bool IsServerPortSetByUser { get; private set; }

        public int? ServerPort
        {
            // A stored 0 means no port. The getter turns 0 into null, and the setter turns null
            // back into 0.
            get => serverPort == 0 ? null : serverPort;
            set
            {
                value ??= 0;

                // A change made outside internal updates marks the port as user-set only if it is
                // nonzero. Clearing the field to null drops the mark, so the next security-type
                // change applies the default port again.
                if (ValidateAndSet(ref serverPort, value.Value) && !UpdatingInternally)
                {
                    IsServerPortSetByUser = value != 0;
                }
            }
        }

        /// <summary>
        /// Exposes the raw stored value, which is 0 when no port is set. The interface reads this
        /// value instead of the nullable property.
        /// </summary>
        public int ServerPortValue => serverPort;

        int IMailServerConfig.ServerPort => ServerPortValue;

        public string Username
        {
            get => username;
            set => ValidateAndSet(ref username, value);
        }

        public string Password
        {
            get => password;
            set => ValidateAndSet(ref password, value);
        }

        /// <summary>
        /// The token is read from the same field as Password.
        /// </summary>
        public string AccessToken => password;

        public bool IsOAuth
        {
            get => isOAuth;
            set
            {
                // Revalidates the password because its rule depends on OAuth.
                isOAuth = value;
                Validate(nameof(Password));
            }
        }

        public EnumDescriptionMapping<MailSecureSocketOptions> SecurityType
        {
            get => securityType;
            set
            {
                // The default port is reapplied only on a real selection change, outside internal
                // updates, and when the user has not typed a port.
                if (this.SetProperty(ref securityType, value) && !UpdatingInternally
                    && !IsServerPortSetByUser)
                {
                    SetDefaultSecurityTypePort();
                }
            }
        }

        /// <summary>
        /// Overrides set ServerPort first and then call this method. Assigning ServerPort can mark
        /// the port as user-set, and this call clears that mark.
        /// </summary>
        protected virtual void SetDefaultSecurityTypePort()
        {
            IsServerPortSetByUser = false;
        }

        private void InitSecurityTypes(ILocalizationService localization)
        {
            foreach (MailSecureSocketOptions option in orderedSocketOptions)
            {
                // An option with an empty description is skipped, so it cannot be selected.
                string description = option.ToDescription();

                if (!string.IsNullOrEmpty(description))
                {
                    EnumDescriptionMapping<MailSecureSocketOptions> mapping = new
                        EnumDescriptionMapping<MailSecureSocketOptions>(
                            option,
                            description);
                    SecurityTypes.Add(mapping);
                }
            }
        }
    }
}
