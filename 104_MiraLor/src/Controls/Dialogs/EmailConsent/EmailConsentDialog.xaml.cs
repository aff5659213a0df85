using CommonServiceLocator;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using QuareFen.Serialization;
using MiraLor.ABTests;
using MiraLor.Serialization;
using MiraLor.Settings;
using MiraLor.TagManager.Providers.EmailConsent;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.EmailConsent
{
    /// <summary>
    /// Interaction logic for EmailConsentDialog.xaml
    /// </summary>
    public partial class EmailConsentDialog : TileWindow
    {
        private const string TAG = "EmailConsentDialog";

        /// <summary>
        /// This is the minimum gap between two showings for the same account. It is compared
        /// against timestamps taken from DateTime.UtcNow.
        /// </summary>
        private static readonly TimeSpan ConsentDialogExpiration = TimeSpan.FromDays(14);

        /// <summary>
        /// Only these two answers count as answered. Any other reply, including null, means the
        /// user is asked again.
        /// </summary>
        private const string EmailConsentYes = "yes";

        private const string EmailConsentNo = "no";

        public EmailConsentDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancel is the default value. Closing the window without pressing a button leaves Cancel,
        /// and the provider sends nothing.
        /// </summary>
        public enum EmailConsentDialogResult
        {
            Cancel,
            Yes,
            No
        }

        public EmailConsentDialogResult ConsentDialogResult
        {
            get;
            private set;
        }

        /// <summary>
        /// Checks if the dialog should be shown.
        /// </summary>
        /// <returns>
        /// True if the dialog should be shown, false otherwise.
        /// </returns>
        public static async Task<bool> NeedsToShow(
            IEmailConsentConfigProvider emailConsentConfig,
            IBrivoViaService msc,
            ISharedSettingsRepository settings)
        {
            try
            {
                // The cheap local checks run first and short-circuit, so the two awaited network
                // calls happen only when all of them pass. IsLogged must stay ahead of
                // EmailConsentCheckPeriodExpired, which dereferences msc.User.
                bool shouldBeShown = AppConfiguration.AutoDialogsEnabled
                    && IsLogged(msc)
                    && EmailConsentCheckPeriodExpired(msc, settings)
                    && IsEmailConsentEnabled(emailConsentConfig);

                if (shouldBeShown)
                {
                    shouldBeShown = await UserCountryRequiresConsent(emailConsentConfig.EmailConsentCountries, msc);

                    if (shouldBeShown)
                    {
                        shouldBeShown = await DoesNotHaveConsent(msc);
                    }
                }

                return shouldBeShown;
            }
            catch (Exception exception)
            {
                // Logging is wrapped separately so that a failure to resolve the logger cannot
                // escape. Any error hides the dialog instead of reaching the caller.
                try
                {
                    ILogger logger = ServiceLocator.Current.GetInstance<ILogger>();
                    logger?.LogError("Error encounted during evaluation of showing EmailConsentDialog in $EmailConsentDialog.NeedsToShow", exception);
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// A config provider that throws is treated as consent being disabled.
        /// </summary>
        private static bool IsEmailConsentEnabled(IEmailConsentConfigProvider emailConsentConfig)
        {
            bool result = false;

            try
            {
                result = emailConsentConfig.IsEmailConsentEnabled;
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Whether the dialog should be shown because it didn't show in more than 14 days.
        /// </summary>
        /// <returns>
        /// True if the dialog didn't show in more than 14 days, or a specific date was not set yet.
        /// </returns>
        private static bool EmailConsentCheckPeriodExpired(IBrivoViaService msc, ISharedSettingsRepository settings)
        {
            Dictionary<string, DateTime> shownDict = GetLastShowUTC(settings);
            // An account with no entry is always due. Otherwise more than 14 days must have
            // passed: 10 days gives 10 > 14, which is false, so the dialog stays hidden.
            return !shownDict.TryGetValue(msc.User.Account, out DateTime lastShown) || DateTime.UtcNow - lastShown > ConsentDialogExpiration;
        }

        /// <summary>
        /// Returns a dictionary specifying last UTC time the dialog was shown for each account.
        /// </summary>
        public static Dictionary<string, DateTime> GetLastShowUTC(ISharedSettingsRepository settings)
        {
            string lastShownUtc = settings.Read<IEmailConsentCheckPeriodSettings>().LastShownUTC;
            // A null setting means nothing was ever recorded, and the empty dictionary makes every
            // account due.
            if (lastShownUtc == null)
            {
                return new Dictionary<string, DateTime>();
            }
            Dictionary<string, DateTime> result = ObjectSerializer.DeserializeFromJson<Dictionary<string, DateTime>>(
                lastShownUtc, JsonSourceGenerationContext.Default.DictionaryStringDateTime);
            return result;
        }

        /// <summary>
        /// Sets the dictionary specifying last UTC time the dialog was shown for each account.
        /// This should always be invoked when User requests to show him the confirmation dialog.
        /// </summary>
        public static void SetLastShownUTC(Dictionary<string, DateTime> shownDict, ISharedSettingsRepository settings)
        {
            // This replaces the whole stored dictionary. Callers must read it, change one entry
            // and write it back, or the other accounts' times are lost.
            string shownDictSerialized = ObjectSerializer.SerializeToJson(shownDict, JsonSourceGenerationContext.Default.DictionaryStringDateTime);
            settings.Write((IEmailConsentCheckPeriodSettings s) => s.LastShownUTC = shownDictSerialized);
        }

        /// <summary>
        /// Whether the currently selected user is logged in.
        /// </summary>
        private static bool IsLogged(IBrivoViaService msc)
        {
            return (msc.User?.IsLogged) ?? false;
        }

        /// <summary>
        /// Whether the current user's country requires the email consent dialog to be shown.
        /// </summary>
        /// <param name="consentCountries">The countries that require showing the dialog.</param>
        private static async Task<bool> UserCountryRequiresConsent(string consentCountries, IBrivoViaService msc)
        {
            try
            {
                var countryCode = await ServiceLocator.Current.GetInstance<CountryCodeProvider>().Provide();
                // The user's code and every listed entry are trimmed and lower-cased, so a list
                // "US; de" matches "us" or "DE". A null code or list throws and is caught, and the
                // dialog is hidden.
                var userCountry = Trim(countryCode);

                return consentCountries.Split(';')
                    .Select(Trim)
                    .Contains(userCountry);

                string Trim(string country)
                    => country.Trim().ToLower();
            }
            catch (Exception e)
            {
                Log.WriteRelease(TAG, "Could not check if country should display email consent dialog.");
                Log.WriteRelease(TAG, $"Consent countries is {consentCountries}.");
                Log.WriteRelease(TAG, $"Exception is {e}");

                return false;
            }
        }

        /// <summary>
        /// Whether the Email consent was not answered yet by the user.
        /// </summary>
        private static async Task<bool> DoesNotHaveConsent(IBrivoViaService msc)
        {
            // The call is not guarded here. If it fails, the exception reaches NeedsToShow, which
            // returns false.
            string userCountryConsent = await msc.Api.GetMarketingConsent(msc.User.Account, msc.User.Token);
            return userCountryConsent != EmailConsentYes && userCountryConsent != EmailConsentNo;
        }

        private void Yes_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
            ConsentDialogResult = EmailConsentDialogResult.Yes;
        }

        private void No_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ConsentDialogResult = EmailConsentDialogResult.No;
        }
    }
}
