/*
 * Decides whether and when to show an automatic rate-us dialog after documents are opened or
 * saved. Successful opens and saves are counted in a persisted state store, and each event is
 * gated on configuration, customer type, cooldowns and review status. Once a threshold is met, a
 * single pending prompt tied to an owner window and document is created and driven by a dispatcher
 * timer. Timer ticks lead into an async path that rechecks eligibility, may await a review-status
 * check, records the display time and shows the dialog. Closing or deactivating the window,
 * embedded-tab changes and engagement dialogs cancel the prompt, and the dialog's outcome sets a
 * cooldown and resets both counters.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.RateUs;
using MiraLor.DialogServices;
using MiraLor.TagManager.Providers.RateUs;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Monetization.Premium;
using QuareFen.Wpf.Windows;
using QuareFen.Windows;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.RateUs;
using CustomerType = OfficeSuite.TagManager.RateUs.CustomerType;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;

namespace MiraLor.HappyFlow
{
    /// <summary>
    /// Coordinates the scenario-aware Happy Flow automatic prompt.
    /// </summary>
    public sealed class HappyFlowProcessor : IHappyFlowProcessor
    {
        /// <summary>
        /// Interval of the timer that a save prompt waits through before its first presentation
        /// attempt.
        /// </summary>
        private static readonly TimeSpan SavePromptDelay = TimeSpan.FromSeconds(2);

        private readonly IHappyFlowRateUsConfigurationProvider configurationProvider;
        private readonly IHappyFlowStateStore stateStore;
        private readonly IDialogsService dialogsService;
        private readonly IEngagementDialogsSessionState engagementDialogsSessionState;
        private readonly IApplicationMode applicationMode;
        private readonly IDateTimeProvider dateTimeProvider;
        private readonly IIdleTimeProvider idleTimeProvider;
        private readonly IRateUsDestinationRouter destinationRouter;
        private readonly IReviewStatusService reviewStatusService;
        /// <summary>
        /// Non-null only while a prompt is waiting; StopPendingPromptTimer unhooks it and clears
        /// it.
        /// </summary>
        private DispatcherTimer pendingPromptTimer;
        /// <summary>
        /// The single outstanding prompt. Async steps compare it by reference to detect that their
        /// prompt was cancelled or replaced.
        /// </summary>
        private PendingPrompt pendingPrompt;
        /// <summary>
        /// Task of the latest presentation attempt, exposed through PresentationCompletion so it
        /// can be awaited; starts completed so awaiting before any tick returns at once.
        /// </summary>
        private Task presentationCompletion = Task.CompletedTask;

        public HappyFlowProcessor(
            IHappyFlowRateUsConfigurationProvider configurationProvider,
            IHappyFlowStateStore stateStore,
            IDialogsService dialogsService,
            IEngagementDialogsSessionState engagementDialogsSessionState,
            IApplicationMode applicationMode,
            IDateTimeProvider dateTimeProvider,
            IIdleTimeProvider idleTimeProvider,
            IRateUsDestinationRouter destinationRouter,
            IReviewStatusService reviewStatusService)
        {
            this.configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));
            this.stateStore = stateStore ?? throw new ArgumentNullException(nameof(stateStore));
            this.dialogsService = dialogsService ?? throw new ArgumentNullException(nameof(dialogsService));
            this.engagementDialogsSessionState = engagementDialogsSessionState ?? throw new ArgumentNullException(nameof(engagementDialogsSessionState));
            this.applicationMode = applicationMode ?? throw new ArgumentNullException(nameof(applicationMode));
            this.dateTimeProvider = dateTimeProvider ?? throw new ArgumentNullException(nameof(dateTimeProvider));
            this.idleTimeProvider = idleTimeProvider ?? throw new ArgumentNullException(nameof(idleTimeProvider));
            this.destinationRouter = destinationRouter ?? throw new ArgumentNullException(nameof(destinationRouter));
            this.reviewStatusService = reviewStatusService ?? throw new ArgumentNullException(nameof(reviewStatusService));
            // Any engagement dialog shown during the session cancels the waiting prompt, and
            // CanBeginActivity then refuses new ones through WasEngagementDialogShown.
            engagementDialogsSessionState.EngagementDialogShown += EngagementDialogShown;
        }

        /// <summary>
        /// Called from CanBeginActivity when its initializeState flag is true, so it runs on each
        /// entry-point check and on the first presentation check.
        /// </summary>
        private void InitializeState(RateUsConfiguration configuration)
        {
            if (stateStore is IHappyFlowStateMigration migration)
            {
                migration.MigrateLegacyState(configuration);
            }

            // A survey version of zero or less skips survey tracking entirely.
            if (configuration.SurveyVersion > 0)
            {
                EnsureSurveyState(configuration);
            }
        }

        /// <summary>
        /// The counter is incremented before the threshold test. With ShowAfterOpenedDocumentsCount
        /// 3, the third eligible open schedules a prompt. Later opens keep counting, and
        /// ScheduleRead ignores them while a prompt is pending.
        /// </summary>
        public void ProcessSuccessfulDocumentOpen(System.Windows.Window ownerWindow, object documentIdentity)
        {
            if (ownerWindow == null)
            {
                return;
            }

            if (!TryBeginEligibleActivity(out RateUsConfiguration configuration))
            {
                return;
            }

            stateStore.Update(state => state.OpenedDocuments++);
            if (stateStore.Read().OpenedDocuments >= configuration.ShowAfterOpenedDocumentsCount)
            {
                ScheduleRead(ownerWindow, documentIdentity);
            }
        }

        /// <summary>
        /// Returns false without a window or when ineligible. Otherwise it returns whether a prompt
        /// is now waiting. A save prompt already pending stays as it is. A pending open prompt is
        /// replaced by a new save prompt.
        /// </summary>
        public bool ProcessSuccessfulDocumentSave(System.Windows.Window ownerWindow, object documentIdentity, bool deferPresentationUntilIdle = false)
        {
            if (ownerWindow == null)
            {
                return false;
            }

            if (!TryBeginEligibleActivity(out RateUsConfiguration configuration))
            {
                return false;
            }

            stateStore.Update(state => state.SavedDocuments++);

            if (stateStore.Read().SavedDocuments < configuration.ShowAfterSavedDocumentsCount)
            {
                // With no pending prompt, null?.IsSave is null, which is not equal to false, so
                // the result is false. Only a waiting open prompt yields true.
                return pendingPrompt?.IsSave == false;
            }

            if (!EmbeddedTabContent.CanShowAutomaticDialog(ownerWindow))
            {
                // The count still advanced, but no prompt is scheduled while the embedded content
                // cannot host the dialog.
                return pendingPrompt != null;
            }

            if (pendingPrompt != null)
            {
                if (pendingPrompt.IsSave)
                {
                    return true;
                }

                // A qualifying save supersedes a waiting open-triggered prompt.
                CancelPendingPrompt();
            }

            ScheduleSavePrompt(ownerWindow, documentIdentity, deferPresentationUntilIdle);
            return true;
        }

        /// <summary>
        /// Cancels only when both the window and the document identity match; the identity is
        /// compared by reference because it is typed as object.
        /// </summary>
        public void CancelPendingPrompt(System.Windows.Window ownerWindow, object documentIdentity)
        {
            if (pendingPrompt != null
                && pendingPrompt.OwnerWindow == ownerWindow
                && pendingPrompt.DocumentIdentity == documentIdentity)
            {
                CancelPendingPrompt();
            }
        }

        public void CancelPendingPrompt(System.Windows.Window ownerWindow)
        {
            if (pendingPrompt != null && pendingPrompt.OwnerWindow == ownerWindow)
            {
                CancelPendingPrompt();
            }
        }

        /// <summary>
        /// Loads the configuration and checks it, with state initialization enabled.
        /// </summary>
        private bool TryBeginEligibleActivity(out RateUsConfiguration configuration)
        {
            configuration = configurationProvider.GetHappyFlowRateUsConfig();
            return CanBeginActivity(configuration, true);
        }

        /// <summary>
        /// Checks run from cheapest to stateful. First the configuration and session gates, then
        /// the router, the URL, and the cached review completion. Only after those is the state
        /// initialized and read. Example: last display on day 10 with DelayInDays 30 blocks until
        /// day 40. A default LastDisplayUtc means never shown, so there is no delay.
        /// </summary>
        private bool CanBeginActivity(RateUsConfiguration configuration, bool initializeState)
        {
            if (configuration == null
                || !configuration.HasValidAutomaticEligibility
                || !IsCustomerEligible(configuration.CustomerType)
                || !AppConfiguration.AutoDialogsEnabled
                || engagementDialogsSessionState.WasEngagementDialogShown)
            {
                return false;
            }

            if (!destinationRouter.CanAutomaticallyPrompt())
            {
                return false;
            }

            // When review status governs the prompt, the positive URL must be a valid HTTP URL.
            if (destinationRouter.ShouldCheckReviewStatus
                && !HttpUrlHelper.IsValidHttpUrl(configuration.RateUsPositiveAnonymousUrlWpf))
            {
                return false;
            }

            string knownAccountId = reviewStatusService.CurrentAccountId;
            // With no known account, the cached completion check is skipped; the fresh check in
            // ShowIfStillEligibleAsync can still stop the prompt.
            if (destinationRouter.ShouldCheckReviewStatus
                && knownAccountId != null
                && reviewStatusService.IsReviewCompleted(knownAccountId, configuration.ReviewProvider))
            {
                return false;
            }

            // The second check just before presentation passes false, so migration and survey
            // syncing are not repeated.
            if (initializeState)
            {
                InitializeState(configuration);
            }

            HappyFlowState state = stateStore.Read();
            DateTime now = dateTimeProvider.UtcNow;
            return !state.PermanentOptOut
                && (state.LastDisplayUtc == default || now >= SafeAddDays(state.LastDisplayUtc, configuration.DelayInDays))
                && now >= state.OutcomeCooldownExpiryUtc
                && state.ProductLaunches >= configuration.ProductLaunches;
        }

        /// <summary>
        /// On first sight, the configured version is recorded without a reset. When the configured
        /// version is higher than the stored one, counters are reset, and the display and cooldown
        /// times are also cleared unless review status governs. Example: stored 2 and configured 3
        /// gives zeroed counters. A lower configured version changes nothing.
        /// </summary>
        private void EnsureSurveyState(RateUsConfiguration configuration)
        {
            stateStore.Update(state =>
            {
                if (state.CurrentSurveyVersion == 0)
                {
                    state.CurrentSurveyVersion = configuration.SurveyVersion;
                }

                if (state.CurrentSurveyVersion < configuration.SurveyVersion)
                {
                    state.CurrentSurveyVersion = configuration.SurveyVersion;

                    if (!destinationRouter.ShouldCheckReviewStatus)
                    {
                        state.LastDisplayUtc = default;
                        state.OutcomeCooldownExpiryUtc = default;
                    }

                    // Keeps the current process's launch counted, since it was counted before this
                    // reset.
                    state.ProductLaunches = HappyFlowLaunchState.WasCountedThisProcess ? 1 : 0;
                    state.OpenedDocuments = 0;
                    state.SavedDocuments = 0;
                }
            });
        }

        /// <summary>
        /// Only one prompt can wait at a time. The one-second timer repeats until a tick shows or
        /// cancels the prompt, so idle time is sampled every second.
        /// </summary>
        private void ScheduleRead(System.Windows.Window ownerWindow, object documentIdentity)
        {
            if (pendingPrompt != null || !EmbeddedTabContent.CanShowAutomaticDialog(ownerWindow))
            {
                return;
            }

            pendingPrompt = new PendingPrompt("OpenFilesHappyFlow", ownerWindow, documentIdentity, false);
            AttachOwnerHandlers(ownerWindow);
            pendingPromptTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            pendingPromptTimer.Tick += PendingPromptTimerTick;
            pendingPromptTimer.Start();
        }

        /// <summary>
        /// The caller has already returned or cancelled any pending prompt, so the handlers are
        /// attached once per prompt. When deferred, the timer starts only when the dispatcher
        /// reaches ApplicationIdle priority.
        /// </summary>
        private void ScheduleSavePrompt(System.Windows.Window ownerWindow, object documentIdentity, bool deferPresentationUntilIdle)
        {
            PendingPrompt prompt = new PendingPrompt("SaveFilesHappyFlow", ownerWindow, documentIdentity, true);
            pendingPrompt = prompt;
            AttachOwnerHandlers(ownerWindow);

            Action startTimer = () =>
            {
                // If the prompt was cancelled or replaced before the idle callback ran, no timer
                // is started.
                if (!ReferenceEquals(pendingPrompt, prompt))
                {
                    return;
                }

                pendingPromptTimer = new DispatcherTimer { Interval = SavePromptDelay };
                pendingPromptTimer.Tick += PendingPromptTimerTick;
                pendingPromptTimer.Start();
            };

            if (deferPresentationUntilIdle)
            {
                ownerWindow.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, startTimer);
            }
            else
            {
                startTimer();
            }
        }

        /// <summary>
        /// Save prompts go straight to presentation. Open prompts are rechecked on each tick and
        /// proceed only once idle time reaches the configured seconds. For example, a 30-second
        /// setting with 12 seconds of idle waits for a later tick.
        /// </summary>
        private void PendingPromptTimerTick(object sender, EventArgs e)
        {
            if (pendingPrompt == null)
            {
                return;
            }

            if (pendingPrompt.IsSave)
            {
                ShowIfStillEligible();
                return;
            }

            if (!EmbeddedTabContent.CanShowAutomaticDialog(pendingPrompt.OwnerWindow))
            {
                CancelPendingPrompt();
                return;
            }

            RateUsConfiguration configuration = configurationProvider.GetHappyFlowRateUsConfig();
            if (configuration == null
                || !configuration.HasValidAutomaticEligibility
                || stateStore.Read().OpenedDocuments < configuration.ShowAfterOpenedDocumentsCount)
            {
                CancelPendingPrompt();
                return;
            }

            if (idleTimeProvider.GetIdleTime() >= TimeSpan.FromSeconds(configuration.ShowAfterOpenedDocumentInactivitySeconds))
            {
                ShowIfStillEligible();
            }
        }

        private void ShowIfStillEligible()
        {
            // The tick handler does not await; storing the task lets it be observed through
            // PresentationCompletion.
            presentationCompletion = ShowIfStillEligibleAsync();
        }

        internal Task PresentationCompletion => presentationCompletion;

        private async Task ShowIfStillEligibleAsync()
        {
            // Captured so that every later step can test whether this exact prompt is still
            // current.
            PendingPrompt prompt = pendingPrompt;
            // A set CheckCancellation means a status check is already in flight for this prompt,
            // so repeated calls return without starting another.
            if (prompt == null || prompt.CheckCancellation != null)
            {
                return;
            }

            CancellationTokenSource checkCancellation = null;

            try
            {
                RateUsConfiguration configuration = configurationProvider.GetHappyFlowRateUsConfig();
                if (!ReferenceEquals(pendingPrompt, prompt)
                    || !EmbeddedTabContent.CanShowAutomaticDialog(prompt.OwnerWindow)
                    || !IsCurrentDocument(prompt)
                    || !CanBeginActivity(configuration, true))
                {
                    return;
                }

                HappyFlowState state = stateStore.Read();
                int requiredCount = prompt.IsSave
                    ? configuration.ShowAfterSavedDocumentsCount
                    : configuration.ShowAfterOpenedDocumentsCount;
                // Rechecked because the configuration is reread here and the threshold may have
                // risen.
                if ((prompt.IsSave ? state.SavedDocuments : state.OpenedDocuments) < requiredCount)
                {
                    return;
                }

                bool requiresApprovedAccount = destinationRouter.ShouldCheckReviewStatus;
                string approvedAccountId = reviewStatusService.CurrentAccountId;

                // Prevent a second scheduler callback while awaiting the status check.
                StopPendingPromptTimer();

                // Cancelling the pending prompt cancels this token, which ends the await early.
                if (requiresApprovedAccount)
                {
                    checkCancellation = new CancellationTokenSource();
                    prompt.CheckCancellation = checkCancellation;

                    ReviewStatusSnapshot freshStatus = null;

                    try
                    {
                        freshStatus = await reviewStatusService.CheckAsync(
                            configuration.ReviewProvider,
                            checkCancellation.Token);
                    }
                    catch when (!checkCancellation.IsCancellationRequested)
                    {
                    }

                    // After the await, the attempt is abandoned if it was cancelled, replaced, or
                    // the signed-in account changed since the check began.
                    if (checkCancellation.IsCancellationRequested
                        || !ReferenceEquals(pendingPrompt, prompt)
                        || !reviewStatusService.IsCurrentAccount(approvedAccountId))
                    {
                        return;
                    }

                    // A null status, from a failed check, continues without fresh data.
                    if (freshStatus != null)
                    {
                        if (freshStatus.Provider != configuration.ReviewProvider
                            || !reviewStatusService.IsCurrentAccount(freshStatus.AccountId))
                        {
                            return;
                        }

                        approvedAccountId = freshStatus.AccountId;
                        // A review already exists, so it is stored for the cached check in
                        // CanBeginActivity and no dialog is shown.
                        if (freshStatus.ReviewExists && freshStatus.AccountId is not null)
                        {
                            reviewStatusService.RecordReviewCompleted(freshStatus.AccountId, freshStatus.Provider);
                            return;
                        }
                    }
                }

                // Reread after the await and compared with the earlier copy, so a configuration
                // change during the check stops the prompt.
                RateUsConfiguration presentationConfiguration = configurationProvider.GetHappyFlowRateUsConfig();
                if ((requiresApprovedAccount && !reviewStatusService.IsCurrentAccount(approvedAccountId))
                    || !IsPromptStillOwnedAndEligible(prompt, configuration, presentationConfiguration))
                {
                    return;
                }

                if (!EmbeddedTabContent.CanShowAutomaticDialog(prompt.OwnerWindow))
                {
                    return;
                }

                // The display is recorded before the dialog is shown.
                stateStore.Update(state => state.LastDisplayUtc = dateTimeProvider.UtcNow);
                // Clearing the prompt before showing means the dialog no longer depends on the
                // timer or owner-window handlers.
                CancelPendingPrompt(prompt);

                // The outcome callback applies cooldowns from the configuration that was actually
                // presented.
                dialogsService.ShowAutomaticHappyFlowRateUsDialog(
                    prompt.TriggeredBy,
                    presentationConfiguration,
                    approvedAccountId,
                    requiresApprovedAccount,
                    outcome => RecordDialogOutcome(outcome, presentationConfiguration));
            }
            catch
            {
            }
            finally
            {
                // Runs on every exit path, so a prompt that fails any check is dropped rather than
                // retried; a new open or save must schedule again.
                CancelPendingPrompt(prompt);

                if (checkCancellation != null)
                {
                    // Cleared only if the prompt still holds this same source, so a newer source
                    // is never unset.
                    if (ReferenceEquals(prompt.CheckCancellation, checkCancellation))
                    {
                        prompt.CheckCancellation = null;
                    }

                    checkCancellation.Dispose();
                }
            }
        }

        /// <summary>
        /// The second full check after the async gap. The configuration must keep the same review
        /// provider and survey version. The activity gates pass without reinitializing state. Open
        /// prompts must still meet the idle threshold, and the relevant counter must still reach
        /// its threshold.
        /// </summary>
        private bool IsPromptStillOwnedAndEligible(
            PendingPrompt prompt,
            RateUsConfiguration approvedConfiguration,
            RateUsConfiguration currentConfiguration)
        {
            if (!ReferenceEquals(pendingPrompt, prompt)
                || !EmbeddedTabContent.CanShowAutomaticDialog(prompt.OwnerWindow)
                || !IsCurrentDocument(prompt))
            {
                return false;
            }

            if (currentConfiguration == null
                || approvedConfiguration.ReviewProvider != currentConfiguration.ReviewProvider
                || approvedConfiguration.SurveyVersion != currentConfiguration.SurveyVersion
                || !CanBeginActivity(currentConfiguration, false))
            {
                return false;
            }

            if (!prompt.IsSave
                && idleTimeProvider.GetIdleTime()
                    < TimeSpan.FromSeconds(currentConfiguration.ShowAfterOpenedDocumentInactivitySeconds))
            {
                return false;
            }

            HappyFlowState state = stateStore.Read();
            int requiredCount = prompt.IsSave
                ? currentConfiguration.ShowAfterSavedDocumentsCount
                : currentConfiguration.ShowAfterOpenedDocumentsCount;
            return (prompt.IsSave ? state.SavedDocuments : state.OpenedDocuments) >= requiredCount;
        }

        /// <summary>
        /// Every handler added here is removed in CancelPendingPrompt. The EmbeddedTabContent
        /// events are static, so they stay attached until the prompt is cancelled.
        /// </summary>
        private void AttachOwnerHandlers(System.Windows.Window ownerWindow)
        {
            ownerWindow.Closed += PendingPromptOwnerClosed;
            ownerWindow.Deactivated += PendingPromptOwnerDeactivated;
            EmbeddedTabContent.Deactivated += PendingPromptOwnerDeactivated;
            EmbeddedTabContent.PresentationChanged += PendingPromptPresentationChanged;
        }

        /// <summary>
        /// A null outcome leaves state unchanged. Example: Negative with
        /// DoNotShowAfterNegativeRateDays 90 sets the cooldown to now plus 90 days. Any response
        /// other than Positive or Negative uses the close duration.
        /// </summary>
        private void RecordDialogOutcome(HappyFlowDialogOutcome outcome, RateUsConfiguration configuration)
        {
            if (outcome == null)
            {
                return;
            }

            stateStore.Update(state =>
            {
                int days = outcome.Response switch
                {
                    HappyFlowDialogResponse.Positive => configuration.DoNotShowAfterPositiveRateDays,
                    HappyFlowDialogResponse.Negative => configuration.DoNotShowAfterNegativeRateDays,
                    _ => configuration.DoNotShowAfterCloseDays
                };

                state.OutcomeCooldownExpiryUtc = SafeAddDays(dateTimeProvider.UtcNow, days);
                // The opt-out is combined with OR, so once set it stays set.
                state.PermanentOptOut |= outcome.PermanentOptOut;

                // A counted interaction cannot manufacture a second prompt from
                // the same already-held document.
                state.OpenedDocuments = 0;
                state.SavedDocuments = 0;
            });
        }

        private void PendingPromptOwnerClosed(object sender, EventArgs e)
        {
            CancelPendingPrompt();
        }

        private void PendingPromptOwnerDeactivated(object sender, EventArgs e)
        {
            CancelPendingPrompt();
        }

        private void PendingPromptPresentationChanged(object sender, EventArgs e)
        {
            // Cancels only when the content stops being presented, not on every presentation
            // change.
            if (!EmbeddedTabContent.IsPresented)
            {
                CancelPendingPrompt();
            }
        }

        private void EngagementDialogShown(object sender, EventArgs e)
        {
            CancelPendingPrompt();
        }

        /// <summary>
        /// Windows that are not MSWindow always pass. For an MSWindow, its view model's document
        /// must be the same reference as the prompt's identity. A null view model gives null, which
        /// fails unless the identity is also null.
        /// </summary>
        private static bool IsCurrentDocument(PendingPrompt prompt)
        {
            return !(prompt.OwnerWindow is MSWindow window) || ReferenceEquals(window.ViewModel?.Document, prompt.DocumentIdentity);
        }

        /// <summary>
        /// Cancels whatever is pending; a no-op when nothing is.
        /// </summary>
        private void CancelPendingPrompt()
        {
            CancelPendingPrompt(pendingPrompt);
        }

        /// <summary>
        /// A stale caller, such as the finally block of a finished attempt, cannot clear a newer
        /// prompt, because the reference check makes this a no-op.
        /// </summary>
        private void CancelPendingPrompt(PendingPrompt prompt)
        {
            if (prompt == null || !ReferenceEquals(pendingPrompt, prompt))
            {
                return;
            }

            // Captured before the field is cleared so that an in-flight status check is still
            // cancelled.
            CancellationTokenSource pendingCheck = prompt.CheckCancellation;
            pendingPrompt = null;
            StopPendingPromptTimer();
            prompt.OwnerWindow.Closed -= PendingPromptOwnerClosed;
            prompt.OwnerWindow.Deactivated -= PendingPromptOwnerDeactivated;
            EmbeddedTabContent.Deactivated -= PendingPromptOwnerDeactivated;
            EmbeddedTabContent.PresentationChanged -= PendingPromptPresentationChanged;
            try
            {
                // The awaited native status check owns and disposes its source.
                pendingCheck?.Cancel();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unhooks the handler before stopping, so no further ticks of this timer reach
        /// PendingPromptTimerTick. Repeated calls are harmless because the field is nulled.
        /// </summary>
        private void StopPendingPromptTimer()
        {
            if (pendingPromptTimer != null)
            {
                pendingPromptTimer.Tick -= PendingPromptTimerTick;
                pendingPromptTimer.Stop();
                pendingPromptTimer = null;
            }
        }

        /// <summary>
        /// Customer types not listed are ineligible.
        /// </summary>
        private bool IsCustomerEligible(CustomerType customerType)
        {
            return customerType switch
            {
                CustomerType.Premium => applicationMode.IsPremium,
                CustomerType.Free => applicationMode.IsFree,
                CustomerType.All => true,
                _ => false
            };
        }

        /// <summary>
        /// Any out-of-range result becomes DateTime.MaxValue, which the now comparisons in
        /// CanBeginActivity never reach.
        /// </summary>
        private static DateTime SafeAddDays(DateTime value, int days)
        {
            try
            {
                return value.AddDays(days);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Although it is a record, prompts are compared with ReferenceEquals throughout.
        /// CheckCancellation is the one mutable member; it is set only while a status check is
        /// awaited.
        /// </summary>
        private sealed record PendingPrompt(
            string TriggeredBy,
            System.Windows.Window OwnerWindow,
            object DocumentIdentity,
            bool IsSave)
        {
            public CancellationTokenSource CheckCancellation { get; set; }
        }
    }
}
