namespace GalreRex.Mail.Wpf.ViewModels
{
    using Common.Enums;
    using GalreRex.Mail.Core;
    using Framework.Wpf.Validation;
    using GalaSoft.MvvmLight.Command;

    /// <summary>
    /// ViewModel for the ChangeLogin windows
    /// </summary>
    public class ChangeLoginViewModel : BaseValidatedViewModel<ChangeLoginViewModel>
    {
        private string accountName;

        /// <summary>
        /// Tri-state result. It stays null until a button is pressed, true after credentials are
        /// saved and false after closing.
        /// </summary>
        private bool? dialogResult;

        private IMailAccount mailAccount;

        private string password;

        private string username;

        /// <summary>
        /// Selects which credential set OnChangeLogin updates.
        /// </summary>
        private ConnectionType connectionType;

        /// <summary>
        /// Backing field for the "server type" text
        /// </summary>
        public string connectionTypeText;

        /// <summary>
        /// Initializes a new instance of the ChangeLoginViewModel class.
        /// </summary>
        public ChangeLoginViewModel(IChangeLoginValidator validator) : base(validator)
        {
            // The left button saves and the right button cancels.
            LeftButtonCommand = new RelayCommand(OnChangeLogin);
            RightButtonCommand = new RelayCommand(OnClose);
        }

        /// <summary>
        /// Gets or sets the LeftButton for the dialog
        /// </summary>
        public RelayCommand LeftButtonCommand { get; set; }

        /// <summary>
        /// Gets or sets the RightButton for the dialog
        /// </summary>
        public RelayCommand RightButtonCommand { get; set; }

        /// <summary>
        /// Gets or sets the username
        /// </summary>
        public string Username
        {
            get
            {
                return this.username;
            }
            set
            {
                if (this.username != value)
                {
                    this.username = value;
                    this.RaisePropertyChanged("Username");
                }
            }
        }

        /// <summary>
        /// Gets or sets the password
        /// </summary>
        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                if (this.password != value)
                {
                    this.password = value;
                    this.RaisePropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// Gets or sets the mail account
        /// </summary>
        public IMailAccount MailAccount
        {
            get
            {
                return this.mailAccount;
            }
            set
            {
                if (this.mailAccount != value)
                {
                    this.mailAccount = value;
                    // The setter dereferences the new value. Assigning null throws
                    // NullReferenceException after the field has already changed.
                    this.Username = this.mailAccount.IncomingUsername;
                    this.AccountName = this.mailAccount.MailAddress;
                    this.RaisePropertyChanged(nameof(MailAccount));
                }
            }
        }

        /// <summary>
        /// Gets or sets the account name
        /// </summary>
        public string AccountName
        {
            get
            {
                return this.accountName;
            }
            set
            {
                // Unlike the other setters, this one raises a change notification even when the
                // value is the same.
                this.accountName = value;
                this.RaisePropertyChanged(nameof(AccountName));
            }
        }

        /// <summary>
        /// Gets or sets the dialog result
        /// </summary>
        public bool? DialogResult
        {
            get
            {
                return this.dialogResult;
            }
            set
            {
                if (this.dialogResult != value)
                {
                    this.dialogResult = value;
                    this.RaisePropertyChanged(nameof(this.DialogResult));
                }
            }
        }

        private void OnClose()
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Gets called when clicked the change button
        /// </summary>
        private void OnChangeLogin()
        {
            // Validation runs before anything is written. While errors remain, the account is
            // untouched and the dialog stays open.
            this.ApplyValidationRules();
            if (!this.HasErrors)
            {
                // A ConnectionType that is neither Incoming nor Outgoing updates no credentials
                // but still closes the dialog with true.
                if (this.ConnectionType == ConnectionType.Incoming)
                {
                    this.mailAccount.UpdateIncomingCredentials(this.Username, this.Password);
                }
                else if (this.ConnectionType == ConnectionType.Outgoing)
                {
                    this.mailAccount.UpdateOutgoingCredentials(this.Username, this.Password);
                }

                // The caller treats true as a reason to go online and sync again.
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Represents the connection type - Incoming or Outgoing
        /// </summary>
        public ConnectionType ConnectionType
        {
            get
            {
                return this.connectionType;
            }
            set
            {
                this.connectionType = value;
                this.RaisePropertyChanged(nameof(this.ConnectionType));
                // MailAccount must be set before ConnectionType, because the incoming branch reads
                // MailAccountType. For example, an account type named Imap shows as "IMAP". Any
                // outgoing type shows as "SMTP".
                this.ConnectionTypeText = this.ConnectionType == ConnectionType.Incoming
                    ? this.MailAccount.MailAccountType.ToString().ToUpper()
                    : "SMTP";
            }
        }

        /// <summary>
        /// Gets or sets the server type text
        /// </summary>
        public string ConnectionTypeText
        {
            get
            {
                return this.connectionTypeText;
            }
            set
            {
                this.connectionTypeText = value;
                this.RaisePropertyChanged(nameof(ConnectionTypeText));
            }
        }
    }
}
