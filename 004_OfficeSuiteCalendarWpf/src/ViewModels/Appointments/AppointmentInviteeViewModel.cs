namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
    using Core;
    using Domain;
    using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Wpf.Enums;
    using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
    using OfficeSuite.Organizer.Wpf.ViewModels;
    using Prism.Commands;
    using Prism.Mvvm;
    using System;
    using System.Linq;
    using System.Windows.Input;

    /// <summary>
    /// One invitee row; the address may be a person or a distribution group, and IsNew and
    /// HasChanges come from the state manager.
    /// </summary>
    public class AppointmentInviteeViewModel : BindableBase, IChangeable, IValidateable, ICloneable
    {
        private readonly Lazy<DelegateCommand<RecipientViewModel>> onEmailAddedCommand;
        private readonly Lazy<DelegateCommand<EventArgs>> onInitialInputDoneCommand;

        private readonly IEmailParserService emailParser;
        private readonly IInviteeViewModelStateManager stateManager;
        private readonly ICalendarApplication calendarApplication;
        private AppointmentInviteeStateType state = AppointmentInviteeStateType.Unknown;
        private RecipientViewModel emailAddress;
        private CalendarAttendeeRole role;
        private string displayName;
        private bool hasChanges;
        private bool requiresResponse;
        private bool isNew;
        private bool isInitialEmailAdded;

        public AppointmentInviteeViewModel(IEmailParserService emailParser, IInviteeViewModelStateManager stateManager, ICalendarApplication calendarApplication)
            : this(emailParser, stateManager, calendarApplication, true)
        {
            // An invitee created blank by the user counts as changed and asks for a response by
            // default.
            this.hasChanges = true;
            this.requiresResponse = true;
        }

        public AppointmentInviteeViewModel(RecipientViewModel emailAddressViewModel, AppointmentInviteeStateType state, CalendarAttendeeRole role, string displayName, bool requiresResponse, IEmailParserService emailParser, IInviteeViewModelStateManager stateManager, ICalendarApplication calendarApplication)
            : this(emailParser, stateManager, calendarApplication, false)
        {
            // This replaces the RecipientViewModel made in the chained constructor, so the
            // PropertyChanged handler is moved from that discarded object to this address.
            this.emailAddress.PropertyChanged -= this.EmailAddressOnPropertyChanged;
            this.emailAddress = emailAddressViewModel;
            this.emailAddress.PropertyChanged += this.EmailAddressOnPropertyChanged;
            // A loaded invitee already has its address, so the initial-input step is treated as
            // done.
            this.isInitialEmailAdded = true;
            this.state = state;
            this.Role = role;
            this.displayName = displayName;
            this.requiresResponse = requiresResponse;
        }

        private AppointmentInviteeViewModel(IEmailParserService emailParser, IInviteeViewModelStateManager stateManager, ICalendarApplication calendarApplication, bool isNew)
        {
            this.emailParser = emailParser;
            this.stateManager = stateManager;
            this.calendarApplication = calendarApplication;

            this.isNew = isNew;
            // Starts with an empty recipient so EmailAddress is never null; its setter ignores
            // null too.
            this.emailAddress = new RecipientViewModel();
            this.isInitialEmailAdded = false;

            onEmailAddedCommand = new Lazy<DelegateCommand<RecipientViewModel>>(() => new DelegateCommand<RecipientViewModel>(OnEmailAdded));
            onInitialInputDoneCommand = new Lazy<DelegateCommand<EventArgs>>(() => new DelegateCommand<EventArgs>(OnInitialInputDone));
            this.emailAddress.PropertyChanged += this.EmailAddressOnPropertyChanged;
        }

        /// <summary>
        /// Gets or sets the invitee's role
        /// </summary>
        public CalendarAttendeeRole Role
        {
            get
            {
                return this.role;
            }

            set
            {
                if (this.role != value)
                {
                    this.role = value;
                    this.RaisePropertyChanged("Role");
                }
            }
        }

        /// <summary>
        /// Gets or sets the invitee's response status
        /// </summary>
        public AppointmentInviteeStateType State
        {
            get
            {
                return this.state;
            }

            set
            {
                if (this.state != value)
                {
                    this.state = value;
                    this.RaisePropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Gets or sets the invitee's display name
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.displayName;
            }

            set
            {
                if (this.displayName != value)
                {
                    this.displayName = value;
                    this.RaisePropertyChanged("DisplayName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the invitee's response required flag
        /// </summary>
        public bool RequiresResponse
        {
            get
            {
                return this.requiresResponse;
            }

            set
            {
                if (this.requiresResponse != value)
                {
                    this.requiresResponse = value;
                    this.RaisePropertyChanged("RequiresResponse");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this invitee is a new one.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return this.isNew;
            }
            set
            {
                if (isNew != value)
                {
                    isNew = value;
                    this.RaisePropertyChanged(nameof(IsNew));
                }
            }
        }

        /// <summary>
        /// Gets the command for dealing with a newly added recipient (name with full/partial email)
        /// </summary>
        public ICommand OnEmailAddedCommand
        {
            get
            {
                return onEmailAddedCommand.Value;
            }
        }

        /// <summary>
        /// Gets the command to handle "done editing" input in the recipient control
        /// </summary>
        public ICommand OnInitialInputDoneCommand
        {
            get { return onInitialInputDoneCommand.Value; }
        }

        #region Properties
        /// <summary>
        /// Gets or sets the invitee's email address and the icons for the various recipient types.
        /// </summary>
        public RecipientViewModel EmailAddress
        {
            get
            {
                return this.emailAddress;
            }

            set
            {
                // A null value is ignored, keeping the non-null invariant that HasChanges and
                // IsValid depend on.
                if (!Equals(this.emailAddress, value) && value != null)
                {
                    this.emailAddress = value;
                    // The handler on the previous address is not detached.
                    this.emailAddress.PropertyChanged += this.EmailAddressOnPropertyChanged;
                    this.hasChanges = true;

                    // RecipientAddress here already reads the new value, so for a group its Name
                    // is copied into Address.
                    if (!string.IsNullOrEmpty(this.RecipientAddress))
                    {
                        this.emailAddress.Address = this.RecipientAddress;
                    }

                    // When the state manager says the invitee is not new, CheckIsNew clears
                    // hasChanges again right after it was set.
                    CheckIsNew();

                    this.RaisePropertyChanged("EmailAddress");
                    this.RaisePropertyChanged("IsValid");
                    this.RaisePropertyChanged("HasChanges");
                }
            }
        }

        /// <summary>
        /// Gets the invitee recipient address. If the recipient viewModel type is Group returns Name, in other case returns Address.
        /// </summary>
        public string RecipientAddress => EmailAddress?.RecipientType.HasFlag(RecipientType.Group) == true ? EmailAddress.Name : EmailAddress.Address;

        /// <summary>
        /// Gets a value indicating whether there are any changes
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return this.hasChanges || this.EmailAddress.HasChanges;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the invitee is valid (contains a correct email address)
        /// </summary>
        public bool IsValid
        {
            get
            {
                return ValidateInternal();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the inital email address was added
        /// </summary>
        public bool IsInitialEmailAdded
        {
            get
            {
                return this.isInitialEmailAdded;
            }
            set
            {
                this.isInitialEmailAdded = value;
                this.RaisePropertyChanged("IsInitialEmailAdded");
            }
        }

        #endregion Properties

        /// <summary>
        /// Clears the HasChanges property.
        /// </summary>
        public void ClearHasChanges()
        {
            this.hasChanges = false;
            this.EmailAddress.ClearHasChanges();
        }

        /// <summary>
        /// Makes a deep copy of this recipient.
        /// </summary>
        /// <returns>A deep copy of this instance</returns>
        public object Clone()
        {
            var clone = new AppointmentInviteeViewModel(new RecipientViewModel(this.emailAddress), this.state, this.Role, this.DisplayName, this.RequiresResponse, emailParser, stateManager, calendarApplication);
            clone.isNew = this.isNew;
            clone.hasChanges = this.hasChanges;
            return clone;
        }

        /// <summary>
        /// Performs stateless (structural) validation and then raises the
        /// <see cref="IValidateable.IsValid"/> property changed event.
        /// IsValid itself is stateless, but it can be
        /// simply used by code which does not manage the raising of this event.
        /// </summary>
        /// <returns>True if the editor has no structural validation errors present; otherwise, false.</returns>
        public bool Validate()
        {
            bool isValid = IsValid;
            RaisePropertyChanged("IsValid");
            return isValid;
        }

        #region Event Handling

        /// <summary>
        /// Method bound to OnEmailAddedCommand
        /// </summary>
        /// <param name="recipientViewModel">The new email/name added (or blank if it has been removed)</param>
        private void OnEmailAdded(RecipientViewModel recipientViewModel)
        {
            if (!string.IsNullOrWhiteSpace(recipientViewModel.Address))
            {
                this.EmailAddress.Name = recipientViewModel.Name;
                // DisplayName follows the typed name only when the address actually differs,
                // ignoring case; the same address typed again keeps the existing display name.
                if (this.EmailAddress.Address?.Equals(recipientViewModel.Address, StringComparison.InvariantCultureIgnoreCase) != true)
                {
                    this.DisplayName = this.EmailAddress.Name;
                }

                this.EmailAddress.Address = recipientViewModel.Address;
                CheckIsNew();
            }
            else
            {
                // A blank address means the recipient was removed, so the row goes back to an
                // empty, not yet entered state.
                this.EmailAddress = new RecipientViewModel();
                this.IsInitialEmailAdded = false;
                this.RaisePropertyChanged("IsValid");
                this.RaisePropertyChanged("IsInitialEmailAdded");
            }
        }

        /// <summary>
        /// Method bound to OnInitialInputDoneCommand. Tries to replace the email address with a proper distribution list address, if this invitee belongs to a distribution list
        /// </summary>
        /// <param name="e">Not used</param>
        private void OnInitialInputDone(EventArgs e)
        {
            // Only free text that isn't a valid address is looked up as a group name; the first
            // match wins.
            if (!this.EmailAddress.IsValid && !string.IsNullOrEmpty(this.EmailAddress.Name))
            {
                var distributionList = calendarApplication.GetGroupsByName(this.EmailAddress.Name).FirstOrDefault();
                if (distributionList != null)
                {
                    // Goes through the property so HasChanges, the EmailAddress change, the IsNew
                    // check and the PropertyChanged handler are all applied.
                    this.EmailAddress = new RecipientViewModel(distributionList);
                }
            }

            this.IsInitialEmailAdded = true;
            this.RaisePropertyChanged("IsValid");
        }
        #endregion Event Handling

        protected virtual bool ValidateInternal()
        {
            return this.EmailAddress.IsValid;
        }

        protected virtual void CheckIsNew()
        {
            IsNew = stateManager.IsNewInvitee(this);
            if (!IsNew)
            {
                // An invitee that already existed is brought back to unchanged, including the
                // recipient's own flags.
                ClearHasChanges();
            }
        }

        private void EmailAddressOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ("IsValid" == e.PropertyName)
            {
                this.RaisePropertyChanged("IsValid");
            }

            // Any recipient property change may affect HasChanges, so it is raised every time.
            this.RaisePropertyChanged("HasChanges");
        }
    }
}
