/*
 * Shows one banner per language whose proofing dictionary is missing, limits how many are on
 * screen at once and queues the rest. The manager builds a view model per language code, drops
 * languages the settings whitelist, adds the rest to the shared banner collection and listens for
 * each close to free a slot and show queued languages in arrival order. The banner view model
 * downloads the dictionary with a retry-or-cancel prompt on failure, relays successful downloads
 * to the manager's event, and closes itself through the shared collection's close command. Stop
 * empties the queue and the active list before closing what is on screen.
 */
using QuareFen.Localization.Resources;
using QuareFen.Telemetry;
using MiraLor.ViewModels.ProofingOptions;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Input;

namespace MiraLor.Banderols.UI.ProofingOptionsBanderol
{
    public class MissingProofingOptionsBanderolManager
    {
        IBanderolsViewModel banderolsViewModel;

        IAppProofingSettings appProofingSettings;
        IProofingLanguageDictionaryResourceProvider dictionaryProvider;
        ITelemetry telemetry;

        public event DictionaryDownloadedHandler OnDictionaryDownloaded;

        /// <summary>
        /// Maximum number of banners shown together; with zero or less, every language is queued
        /// and none is ever shown.
        /// </summary>
        int visibleBanderolsLimit;

        public MissingProofingOptionsBanderolManager(int visibleBanderolsLimit, IBanderolsViewModel banderolsViewModel, IAppProofingSettings appProofingSettings, IProofingLanguageDictionaryResourceProvider dictionaryProvider, ITelemetry telemetry)
        {
            this.visibleBanderolsLimit = visibleBanderolsLimit;
            this.banderolsViewModel = banderolsViewModel;
            this.appProofingSettings = appProofingSettings;
            this.dictionaryProvider = dictionaryProvider;
            this.telemetry = telemetry;
        }

        /// <summary>
        /// Languages waiting for a free slot, served first in, first out; duplicates are not
        /// filtered.
        /// </summary>
        List<string> pendingLanguages = new List<string>();
        List<MissingProofingOptionsBanderolViewModel> activeBanderols = new List<MissingProofingOptionsBanderolViewModel>();

        public void ShowBanderolForLanguage(string langCode)
        {
            // A full set queues the code without checking the whitelist; that check happens only
            // once the code gets a slot.
            if (activeBanderols.Count < visibleBanderolsLimit)
            {
                var banderolVm = new MissingProofingOptionsBanderolViewModel(langCode, dictionaryProvider, appProofingSettings, banderolsViewModel, telemetry);
                // A whitelisted language is dropped here, neither shown nor queued.
                if (banderolVm.CanShow)
                {
                    // The closure captures this instance, so the manager removes exactly the
                    // banner that closed.
                    banderolVm.OnBanderolClosed += () => { OnBanderolClosed(banderolVm); };
                    banderolVm.OnDictionaryDownloaded += (languageCode) => { OnDictionaryDownloaded?.Invoke(languageCode); };

                    banderolsViewModel.AddBanderol(banderolVm);
                    activeBanderols.Add(banderolVm);
                }
            }
            else
            {
                pendingLanguages.Add(langCode);
            }
        }

        public void Stop()
        {
            // Works on a copy and empties both lists first, so any close that reports back finds
            // nothing to remove and nothing queued to show, and the loop never enumerates a list
            // being changed.
            var banderolsToClose = new List<MissingProofingOptionsBanderolViewModel>(activeBanderols);
            activeBanderols.Clear();
            pendingLanguages.Clear();

            foreach (var banderol in banderolsToClose)
            {
                banderolsViewModel.CloseBanderolCommand.Execute(banderol);
            }
        }

        private void OnBanderolClosed(MissingProofingOptionsBanderolViewModel banderol)
        {
            activeBanderols.Remove(banderol);

            // Fills freed slots from the queue head; for example, limit 2, two active, queue [de,
            // fr]: one closes, de is shown, the loop stops and fr waits. Calling
            // ShowBanderolForLanguage before RemoveAt is sound because a free slot guarantees the
            // call never queues again.
            while (pendingLanguages.Count > 0 && activeBanderols.Count < visibleBanderolsLimit)
            {
                ShowBanderolForLanguage(pendingLanguages[0]);
                pendingLanguages.RemoveAt(0);
            }
        }
    }

    public class MissingProofingOptionsBanderolViewModel : BanderolViewModel
    {
        IProofingLanguageDictionaryResourceProvider DictionaryProvider { get; }
        IAppProofingSettings AppProofingSettings { get; }

        IBanderolsViewModel BanderolsVM { get; }

        ITelemetry Telemetry { get; }

        public event DictionaryDownloadedHandler OnDictionaryDownloaded;
        public event ClosedHandler OnBanderolClosed;

        public MissingProofingOptionsBanderolViewModel(string languageCode, IProofingLanguageDictionaryResourceProvider provider, IAppProofingSettings settings, IBanderolsViewModel banderolsVM, ITelemetry telemetry)
        {
            this.LanguageCode = languageCode;
            this.LanguageDisplayName = LanguageLocalizationHelper.GetDisplayName(languageCode);
            this.DownloadDictionaryCommand = new DelegateCommand((x) => { DownloadDictionary(); });
            this.DontShowAgainCommand = new DelegateCommand((x) => { DontShowBanderolAgain(); });

            this.DictionaryProvider = provider;
            this.AppProofingSettings = settings;

            this.BanderolsVM = banderolsVM;

            this.Telemetry = telemetry;
        }

        /// <summary>
        /// Loops until the download succeeds, is cancelled, or the user declines a retry; async
        /// void means callers cannot await it, so all outcomes are handled here.
        /// </summary>
        private async void DownloadDictionary()
        {
            while (true)
            {
                try
                {
                    await DictionaryProvider.DownloadDictionaryFor(LanguageCode);
                    // Exceptions from these handlers or from Close land in the catch blocks below
                    // just like download failures.
                    OnDictionaryDownloaded?.Invoke(LanguageCode);
                    Close();
                }
                catch (OperationCanceledException)
                {
                    // Cancellation ends the attempt silently, with no prompt and no telemetry.
                    break;
                }
                catch (Exception ex)
                {
                    // Network errors get a fixed message; any other error appends the full
                    // exception text to the failure message.
                    string msg = ex is WebException ?
                        SharedStrings.DownloadProofingOptionsWebErrorMessage : SharedStrings.DownloadProofingOptionsFailedDialogMessage + ex.ToString();
                    GaldeTixResult r = GaldeTix.Show(
                        msg,
                        SharedStrings.DownloadProofingOptionsFailedDialogTitle,
                        GaldeTixImage.Exclamation,
                        SharedStrings.GeneralDialog_Retry,
                        SharedStrings.GeneralDialog_Cancel);

                    // Only non-network failures are sent to telemetry.
                    if (ex is not WebException)
                    {
                        Telemetry.SendException($"Failed to download proofing dictionary for {LanguageCode}", ex);
                    }

                    // Only the Cancel button stops; any other result from the prompt starts
                    // another download attempt.
                    if (r == GaldeTixResult.CancelButton)
                    {
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
                // Reached only after a successful download and close, ending the loop.
                break;
            }
        }

        /// <summary>
        /// Whitelisting makes CanShow false for this code, so the manager will not show it again.
        /// </summary>
        private void DontShowBanderolAgain()
        {
            AppProofingSettings.WhitelistLanguage(LanguageCode);
            Close();
        }

        private void Close()
        {
            BanderolsVM.CloseBanderolCommand.Execute(this);
        }

        /// <summary>
        /// Runs the base close handling first, then tells the manager this slot is free.
        /// </summary>
        public override void OnClosed()
        {
            base.OnClosed();
            OnBanderolClosed?.Invoke();
        }

        /// <summary>
        /// Asks the provider on every read; BanderolMessage uses it to choose between the
        /// missing-tools and unsupported-language texts.
        /// </summary>
        public bool LanguageSupported => DictionaryProvider.IsLanguageSupported(LanguageCode);

        public string BanderolMessage => LanguageSupported ?
                                            string.Format(SharedStrings.ProofingOptionsBanderolMissingProofingToolsMessage, LanguageDisplayName) :
                                            string.Format(SharedStrings.ProofingOptionsBanderolUnsupportedLanguageMessage, LanguageDisplayName);

        public string LanguageCode { get; }
        public string LanguageDisplayName { get; }

        public ICommand DownloadDictionaryCommand { get; }
        public ICommand DontShowAgainCommand { get; }

        /// <summary>
        /// False once the language is whitelisted, for instance after DontShowAgainCommand.
        /// </summary>
        public bool CanShow => !AppProofingSettings.IsLanguageWhitelisted(LanguageCode);
    }
}
