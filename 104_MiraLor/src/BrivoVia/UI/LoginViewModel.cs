/*
 * Backs the sign-in UI. It holds the email or phone number, full name and password-empty state,
 * derives from them which buttons are enabled, and runs the login, sign-up, exchange-code,
 * account-management and upgrade flows against BrivoVia.Instance. Most flows clear IsIdle before
 * their remote call and restore it afterward, and the two commands' CanExecute follows IsIdle.
 * Starting an auth flow while OAuthLoginRunning is set first aborts the running operation. Most
 * failures go to the inherited Error property, and a few server codes are rethrown to the caller.
 * Account management and upgrade open a URL and refresh state when the main window is activated
 * again.
 */
using QuareFen.Logging;
using MiraLor;
using MiraLor.Auth.ResourceManagement;
using MiraLor.Controls.Dialogs;
using OfficeSuite.BrivoVia.Data;
using MiraLor.BrivoVia.Errors;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Premium;
using MiraLor.ResourceManagement;
using MiraLor.Utils.Analytics;
using Microsoft.Practices.ServiceLocation;
using OfficeSuite.Localization;
using Prism.Commands;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using static MiraLor.BrivoVia.Errors.ServerCodeErrorException;
using static MiraLor.BrivoVia.BrivoViaApi;

namespace MiraLor.BrivoVia.UI
{
    public class LoginViewModel : ViewModelWithError
    {
        private PhoneNumberValidator _phoneNumberValidator;
        private string _email, _phoneNumber;
        private PhoneNumber _phone;
        private string _fullName;
        private LoginMode _loginMode = LoginMode.email;
        private string _currentAlias;

        /// <summary>
        /// Counts overlapping OAuth flows; OAuthLoginRunning reports true while this is above zero.
        /// </summary>
        private int _oauthLoginRunning = 0;

        /// <summary>
        /// Written by DomainMapper during the Regex.Replace in IsValidEmail and reset at the start
        /// of each IsValidEmail call; it is the only way the regex callback can report a failure
        /// back to the check.
        /// </summary>
        bool invalid = false;

        private DelegateCommand<string> _upgradeCommand;
        private DelegateCommand _manageCommand;
        private Analytics _analytics;

        public LoginViewModel(Analytics analytics)
        {
            _analytics = analytics;
            _phoneNumberValidator = new PhoneNumberValidator();
            InitCommands();
        }

        private bool _isIdle = true;
        public LoginMode LoginMode
        {
            get
            {
                return _loginMode;
            }

            set
            {
                // Always notifies, even for the same mode, and also notifies the derived flags
                // because they switch between the email and phone checks by mode.
                _loginMode = value;
                NotifyPropertyChanged(nameof(LoginMode));
                NotifyPropertyChanged(nameof(IsValidAccountId));
                NotifyPropertyChanged(nameof(IsLoginEnabled));
                NotifyPropertyChanged(nameof(IsSignUpEnabled));
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }

            set
            {
                // Notifies only on a real change; each notice makes bound views re-read the
                // derived flags, which run the email regex again.
                if (_email != value)
                {
                    _email = value;
                    NotifyPropertyChanged(nameof(Email));
                    NotifyPropertyChanged(nameof(IsValidAccountId));
                    NotifyPropertyChanged(nameof(IsLoginEnabled));
                    NotifyPropertyChanged(nameof(IsSignUpEnabled));
                }
            }
        }

        public PhoneNumber Phone
        {
            get
            {
                return _phone;
            }

            set
            {
                // Phone is the structured value, and its ToString text is copied into PhoneNumber,
                // which is what validation checks and what login and sign-up send; assigning null
                // throws at the ToString call.
                _phone = value;
                NotifyPropertyChanged(nameof(Phone));
                PhoneNumber = _phone.ToString();
            }
        }

        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }

            set
            {
                if (_phoneNumber != value)
                {
                    _phoneNumber = value;
                    NotifyPropertyChanged(nameof(PhoneNumber));
                    NotifyPropertyChanged(nameof(IsValidAccountId));
                    NotifyPropertyChanged(nameof(IsLoginEnabled));
                    NotifyPropertyChanged(nameof(IsSignUpEnabled));
                }
            }
        }

        public string CurrentAlias
        {
            get
            {
                return _currentAlias;
            }
            set
            {
                if (_currentAlias != value)
                {
                    _currentAlias = value;
                    NotifyPropertyChanged(nameof(CurrentAlias));
                }
            }
        }

        /// <summary>
        /// In email mode Email is checked with the regex, and in phone mode the PhoneNumber string
        /// is checked by the validator.
        /// </summary>
        public bool IsValidAccountId => LoginMode == LoginMode.email ? IsEmailValid : IsPhoneNumberValid;

        public string FullName
        {
            get
            {
                return _fullName;
            }
            set
            {
                _fullName = value;
                NotifyPropertyChanged(nameof(FullName));
                NotifyPropertyChanged(nameof(IsLoginEnabled));
                NotifyPropertyChanged(nameof(IsSignUpEnabled));
            }
        }

        public bool IsIdle
        {
            get { return _isIdle; }
            // Besides the derived flags, it raises CanExecuteChanged on both commands, whose
            // CanExecute reads IsIdle; the commands must exist before the first change, which the
            // constructor ensures by calling InitCommands.
            protected set
            {
                if (_isIdle != value)
                {
                    _isIdle = value;
                    NotifyPropertyChanged(nameof(IsIdle));
                    NotifyPropertyChanged(nameof(IsLoginEnabled));
                    NotifyPropertyChanged(nameof(IsSignUpEnabled));
                    this._upgradeCommand.RaiseCanExecuteChanged();
                    this._manageCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsBusy => !IsIdle;
        
        public bool IsEmailValid => IsValidEmail(Email);

        public bool IsPhoneNumberValid => IsValidPhoneNumber(_phoneNumber);

        /// <summary>
        /// Example: when idle, with a non-empty password and a valid Email in email mode, login is
        /// enabled whatever PhoneNumber holds.
        /// </summary>
        public bool IsLoginEnabled => IsIdle && !IsPasswordEmpty && (LoginMode == LoginMode.email ? IsEmailValid : IsPhoneNumberValid);

        /// <summary>
        /// Sign-up also needs a FullName that is not null, empty or whitespace.
        /// </summary>
        public bool IsSignUpEnabled => IsIdle && !IsPasswordEmpty && !string.IsNullOrWhiteSpace(FullName) && (LoginMode == LoginMode.email ? IsEmailValid : IsPhoneNumberValid);

        /// <summary>
        /// Only a flag set from outside; the password itself is never stored here and is passed
        /// into each login or sign-up method.
        /// </summary>
        private bool _isPasswordEmpty = true;
        public bool IsPasswordEmpty
        {
            get
            {
                return _isPasswordEmpty;
            }
            set
            {
                if (_isPasswordEmpty != value)
                {
                    _isPasswordEmpty = value;
                    NotifyPropertyChanged(nameof(IsPasswordEmpty));
                    NotifyPropertyChanged(nameof(IsLoginEnabled));
                    NotifyPropertyChanged(nameof(IsSignUpEnabled));
                }
            }
        }

        public bool OAuthLoginRunning
        {
            get
            {
                return _oauthLoginRunning > 0;
            }
            private set
            {
                // use a counter here - an operation can be started again before a previous one has cleared the OAuthLoginRunning flag;
                // since the UI binds to this value and not to the underlying field, the flag doesn't flick in this case.
                if (value)
                {
                    _oauthLoginRunning++;
                    // Notifies only on the step from 0 to 1; two starts move the counter to 1 and
                    // then 2, and only the first raises a change.
                    if (_oauthLoginRunning == 1)
                        NotifyPropertyChanged(nameof(OAuthLoginRunning));
                }
                else
                {
                    // Clamped at zero, so an extra false never makes the counter negative; the
                    // notice is raised whenever the counter is zero after this step.
                    if (_oauthLoginRunning > 0)
                        _oauthLoginRunning--;
                    if (_oauthLoginRunning == 0)
                        NotifyPropertyChanged(nameof(OAuthLoginRunning));
                }

            }
        }

        /// <summary>
        /// Logs in with Email and the given password; the resulting login state is kept by
        /// BrivoVia.Instance. An identityNotValidatedYet server error passes to the caller without
        /// being logged or stored, any other failure is logged and stored in Error, and IsIdle is
        /// restored in every case.
        /// </summary>
        public async Task LogInWithMail(String password)
        {
            PrepareForAuthentication();
            String operationName = "Log in";
            try
            {
                await BrivoVia.Instance.Login(Email, password, LoginType.email);
                Log.WriteRelease("BrivoVia", "{1} user {0} successful", Email, operationName);
            }
            catch (ServerCodeErrorException scee) when (scee.Code == ApiErrorCode.identityNotValidatedYet)
            {
                throw;
            }
            catch (Exception e)
            {
                Log.WriteError("BrivoVia", "{2} user {0} failed with error: {1}", Email, e, operationName);
                Error = e;
            }
            finally
            {
                IsIdle = true;
            }
        }

        /// <summary>
        /// Follows the same flow as LogInWithMail with PhoneNumber as the account id, but rethrows
        /// nothing: every failure ends in Error.
        /// </summary>
        public async Task LogInWithPhone(string password)
        {
            PrepareForAuthentication();
            string operationName = "Log in";
            try
            {
                await BrivoVia.Instance.Login(PhoneNumber, password, LoginType.phoneNumber);
                Log.WriteRelease("BrivoVia", "{1} user {0} successful", PhoneNumber, operationName);
            }
            catch (Exception e)
            {
                Log.WriteError("BrivoVia", "{2} user {0} failed with error: {1}", PhoneNumber, e, operationName);
                Error = e;
            }
            finally
            {
                IsIdle = true;
            }
        }

        /// <summary>
        /// Returns true only when Signup completes; any failure is logged, stored in Error and
        /// reported as false, so the caller needs no try block.
        /// </summary>
        public async Task<bool> TrySignUpWithMail(string password)
        {
            bool result = false;
            PrepareForAuthentication();
            String operationName = "Sign up";
            try
            {
                await BrivoVia.Instance.Signup(Email, password, LoginType.email, FullName);
                result = true;
                Log.WriteRelease("BrivoVia", "{1} user {0} successful", Email, operationName);

            }
            catch (Exception e)
            {
                Log.WriteError("BrivoVia", "{2} user {0} failed with error: {1}", Email, e, operationName);
                Error = e;
            }
            finally
            {
                IsIdle = true;
            }

            return result;
        }

        /// <summary>
        /// A pendingVerification server error is rethrown so the caller can handle it, and all
        /// other errors go to Error. Signup receives the number as it was read before the await.
        /// </summary>
        public async Task SignUpWithPhone(string password)
        {
            PrepareForAuthentication();
            string operationName = "Sign up";
            try
            {
                string phone = PhoneNumber;
                await BrivoVia.Instance.Signup(phone, password, LoginType.phoneNumber, FullName);
                Log.WriteRelease("BrivoVia", "{1} user {0} successful", PhoneNumber, operationName);
            }
            catch (ServerCodeErrorException scee) when (scee.Code == ApiErrorCode.pendingVerification)
            {
                throw;
            }
            catch (Exception e)
            {
                Log.WriteError("BrivoVia", "{2} user {0} failed with error: {1}", PhoneNumber, e, operationName);
                Error = e;
            }
            finally
            {
                IsIdle = true;
            }
        }

        /// <summary>
        /// Aborts a running OAuth operation so that it does not overlap this attempt, then marks
        /// the view model busy and clears the previous error so Error reflects only this attempt;
        /// each caller restores IsIdle in its finally.
        /// </summary>
        private void PrepareForAuthentication()
        {
            if (this.OAuthLoginRunning)
                BrivoVia.Instance.AbortOperation();
            IsIdle = false;
            Error = null;
        }

        /// <summary>
        /// Only asks BrivoVia to abort; it changes no flag here, so the state afterward depends on
        /// the cleanup of the flow that was running.
        /// </summary>
        public void CancelOAuthLogin()
        {
            if (this.OAuthLoginRunning)
                BrivoVia.Instance.AbortOperation();
        }

        /// <summary>
        /// Builds the account page URL from the site base plus exchange-code query parameters,
        /// opens it with Process.Start, and hooks main-window activation so login and purchase
        /// state are refreshed when the user comes back. Failures go to Error.
        /// </summary>
        public async Task ManageAccount()
        {
            this.IsIdle = false;
            this.Error = null;
            try
            {
                if (!BrivoVia.Instance.ApplicationMode.IsPremium)
                {
                    // Only users who are not premium are tracked.
                    _analytics.TrackManageAccount();
                }
                var exchangeCodeParams = await BrivoVia.Instance.GetExchangeCodeParameters();

                string url = AppConfiguration.GetQuarefenSite() + "/my-account/?" + exchangeCodeParams;
                // Removing before adding keeps at most one subscription when this runs repeatedly;
                // removing a handler that was never added does nothing.
                EldaNix.Current.MainWindow.Activated -= ManageAccountWindow_Activated;
                EldaNix.Current.MainWindow.Activated += ManageAccountWindow_Activated;
                Process.Start(url);
            }
            catch (Exception e)
            {
                Error = e;
            }
            finally
            {
                this.IsIdle = true;
            }
        }

        /// <summary>
        /// Logs in with an exchange code obtained elsewhere; providerName appears only in the log
        /// messages. A running OAuth operation is aborted first.
        /// </summary>
        public async Task ExchangeCodeSignIn(ExchangeCodeResult exchangeCode, string providerName)
        {
            if (this.OAuthLoginRunning)
                BrivoVia.Instance.AbortOperation();
            this.OAuthLoginRunning = true;
            this.Error = null;

            Log.WriteRelease("BrivoVia", "{0} sign in", providerName);
            try
            {
                await BrivoVia.Instance.LogInWithExchangeCode(exchangeCode);
                Log.WriteRelease("BrivoVia", "{0} sign in successful", providerName);
            }
            catch (Exception e)
            {
                Log.WriteError("BrivoVia", "{1} sign in failed with error: {0}", e, providerName);
                this.Error = e;
            }

            // Reached after both success and failure, because the catch above takes every
            // exception.
            this.IsIdle = true;
        }

        /// <summary>
        /// Works in two passes: first the part after the @ is converted to its ASCII form through
        /// DomainMapper, so a Unicode domain is checked in its xn-- form; then the whole string is
        /// matched against the address pattern. Both regex calls have a time limit, and a timeout
        /// counts as invalid.
        /// </summary>
        private bool IsValidEmail(string strIn)
        {
            invalid = false;

            if (string.IsNullOrEmpty(strIn))
            {
                return false;
            }

            // Use IdnMapping class to convert Unicode domain names. 
            try
            {
                // The pattern (@)(.+)$ matches from the first @ to the end of the string, so group
                // 2 is the whole remainder and the callback runs once.
                strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper, RegexOptions.None, TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }

            // Set when IdnMapping rejected the domain; the address then fails without running the
            // format pattern.
            if (invalid)
            {
                return false;
            }

            try
            {
                // True iff the input string has the expected format.
                string pattern = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
    @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
                // Case is ignored, so the [a-z] classes accept capitals. The local part may be
                // quoted, and the domain is either a bracketed dotted four-number literal or
                // dotted labels ending in a top-level label of 2 to 24 characters.
                return Regex.IsMatch(strIn, pattern, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        /// <summary>
        /// Null, empty or whitespace input fails without calling the validator; otherwise
        /// PhoneNumberValidator decides.
        /// </summary>
        private bool IsValidPhoneNumber(string phoneNumber)
        {

            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                return false;
            }
            return _phoneNumberValidator.Validate(phoneNumber);
        }

        /// <summary>
        /// Regex.Replace callback: returns the @ followed by the ASCII form of the domain. When
        /// GetAscii throws ArgumentException, it returns the domain unchanged and sets invalid so
        /// that IsValidEmail rejects the address.
        /// </summary>
        private string DomainMapper(Match match)
        {
            // IdnMapping class with default property values.
            IdnMapping idn = new IdnMapping();

            string domainName = match.Groups[2].Value;
            try
            {
                domainName = idn.GetAscii(domainName);
            }
            catch (ArgumentException)
            {
                invalid = true;
            }
            return match.Groups[1].Value + domainName;
        }

        /// <summary>
        /// Both commands are enabled only while IsIdle is true; the IsIdle setter raises their
        /// CanExecuteChanged.
        /// </summary>
        private void InitCommands()
        {
            _manageCommand = new DelegateCommand(ManageAccountUtil, () => IsIdle);

            _upgradeCommand = new DelegateCommand<string>(UpgradeCommandMethod, (clickedBy) => IsIdle);
        }

        /// <summary>
        /// async void because DelegateCommand takes a plain Action; ManageAccount already catches
        /// its own exceptions. Nothing happens when EldaNix.Current is null.
        /// </summary>
        private async void ManageAccountUtil()
        {
            if (EldaNix.Current != null)
            {
                await ManageAccount();
            }
        }

        /// <summary>
        /// Analytics are tracked only when clickedBy is given, but the upgrade also runs with a
        /// null trigger.
        /// </summary>
        private async void UpgradeCommandMethod(String clickedBy)
        {
            if (EldaNix.Current != null)
            {
                if (clickedBy != null)
                {
                    _analytics.TrackUpgrade(clickedBy);
                }

                await Upgrade(clickedBy);
            }
        }

        /// <summary>
        /// Users who are not logged in go straight to the OfficeSuite sign-in. Logged-in users open
        /// the premium page, and an identityNotValidatedYet error from that step sends them through
        /// sign-in instead. The flag carries that case out of the catch block, and sign-in runs
        /// after it.
        /// </summary>
        private async Task Upgrade(string triggeredBy)
        {
            if (!BrivoVia.Instance.CurrentUser.IsLogged)
            {
                await OfficeSuiteSignIn(triggeredBy);
            }
            else
            {
                bool identityNotValidatedYet = false;
                try
                {
                    await OpenGoPremium(triggeredBy);
                }
                catch (ServerCodeErrorException scee) when (scee.Code == ApiErrorCode.identityNotValidatedYet)
                {
                    identityNotValidatedYet = true;
                }
                if (identityNotValidatedYet)
                {
                    await OfficeSuiteSignIn(triggeredBy);
                }
            }
        }

        /// <summary>
        /// Unsubscribes itself from the window that raised the event, so it runs once per
        /// ManageAccount call. It then refreshes login before purchase state, and any failure goes
        /// to Error because an async void handler has no caller to pass it to.
        /// </summary>
        private async void ManageAccountWindow_Activated(object sender, EventArgs e)
        {
            try
            {
                Window activeWindow = sender as Window;
                if (activeWindow != null)
                {
                    activeWindow.Activated -= ManageAccountWindow_Activated;
                }
                await BrivoVia.Instance.RefreshLogin();
                await BrivoVia.Instance.RefreshPurchase();
            }
            catch (Exception ex)
            {
                Error = ex;
            }
        }

        /// <summary>
        /// Aborts a running OAuth operation, fetches an exchange code for the trigger, and logs in
        /// with it unless a user is already logged in by then. Cancellations and other errors are
        /// only logged and never stored in Error. Because every exception is caught, the resets
        /// after the try run on every path.
        /// </summary>
        private async Task OfficeSuiteSignIn(string triggeredBy)
        {
            if (OAuthLoginRunning)
            {
                BrivoVia.Instance.AbortOperation();
            }
            OAuthLoginRunning = true;
            try
            {
                var exchangeCode = await BrivoVia.Instance.GetOfficeSuiteExchangeCode(triggeredBy);
                // Checked again after the await, and the code is left unused if a user is already
                // logged in.
                if (!BrivoVia.Instance.CurrentUser.IsLogged)
                {
                    // IsIdle is cleared only for the login itself; it is not changed while the
                    // exchange code is being fetched.
                    IsIdle = false;
                    await BrivoVia.Instance.LogInWithExchangeCode(exchangeCode);
                }
            }
            catch (TaskCanceledException ex)
            {
                Log.WriteError("BrivoVia", "operation canceled: " + ex.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteError("BrivoVia", "user failed to logged in: " + ex.ToString());
            }

            OAuthLoginRunning = false;
            IsIdle = true;
        }

        /// <summary>
        /// Wraps OpenGoPremiumCore and turns its failures into UI. Cancellation shows nothing.
        /// NotLoggedError shows a sign-in-required message and opens the account menu.
        /// identityNotValidatedYet is rethrown for Upgrade. Any other error shows the text from
        /// GetMessageForError, but only when that text is non-empty.
        /// </summary>
        private async Task OpenGoPremium(string triggeredBy)
        {
            try
            {
                await OpenGoPremiumCore(triggeredBy);
            }
            catch (TaskCanceledException)
            {
                // ignore cancellations => don't show errors
            }
            catch (NotLoggedError)
            {
                GaldeTix.Show(LocalizersRegistry.Localize("SignInRequiredForUpgradeMessage"),
                    LocalizersRegistry.Localize("SignInRequiredTitle"), GaldeTixButton.OK, GaldeTixImage.Asterisk);
                OfficeCommandsBase.AccountMenu.Execute(null, EldaNix.Current.MainWindow);
            }
            catch (ServerCodeErrorException scee) when (scee.Code == ApiErrorCode.identityNotValidatedYet)
            {
                // identity not validated yet: the caller signs the user in first.
                throw;
            }
            catch (Exception ex)
            {
                var message = BrivoVia.Instance.GetMessageForError(ex);
                if (!string.IsNullOrEmpty(message))
                {
                    GaldeTix.Show(message, LocalizersRegistry.Localize("ErrorTitle"),
                        GaldeTixButton.OK, GaldeTixImage.Asterisk);
                }
            }
        }

        private async Task OpenGoPremiumCore(string triggeredBy)
        {
            IsIdle = false;
            try
            {
                // Purchase state is refreshed first so that a user who is already premium never
                // reaches the upgrade page; finally still restores IsIdle on that early return.
                await BrivoVia.Instance.RefreshPurchase();
                if (BrivoVia.Instance.ApplicationMode.IsPremium)
                    return;

                // Subscribed before the URL opens, so the next activation of the main window
                // triggers one more purchase refresh; removing first keeps at most one
                // subscription.
                EldaNix.Current.MainWindow.Activated -= MainWindow_Activated;
                EldaNix.Current.MainWindow.Activated += MainWindow_Activated;
                var url = await ServiceLocator.Current.GetInstance<IOfficeSuiteUrlBuilder>().BuildUpgradeUrl(triggeredBy);
                Process.Start(url);
            }
            finally
            {
                IsIdle = true;
                Log.WriteRelease("BrivoVia", "Open go premium failed.");
            }
        }

        private async void MainWindow_Activated(object sender, EventArgs e)
        {
            // Removes itself on its first run and refreshes purchase state only if the application
            // is still not premium.
            EldaNix.Current.MainWindow.Activated -= MainWindow_Activated;
            if (!BrivoVia.Instance.ApplicationMode.IsPremium)
                await BrivoVia.Instance.RefreshPurchase();
        }

        /// <summary>
        /// Virtual, so a subclass can supply another command; the command parameter is the
        /// clickedBy string used for analytics and the upgrade URL.
        /// </summary>
        public virtual ICommand UpgradeCommand
        {
            get { return _upgradeCommand; }
        }

        public ICommand ManageAccountCommand
        {
            get { return _manageCommand; }
        }
    }
}
