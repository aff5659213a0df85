using System;
using System.Threading;
using System.Windows;

using QuareFen.Feedback;

using MiraLor.Controls.Dialogs.ViewModels;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Localization;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.HelpCenter;
using MiraLor.Utils.Analytics;

using OfficeSuite.Settings;
using OfficeSuite.TagManager.HelpCenter;

namespace MiraLor.Feedback
{
    /// <summary>
    /// Follows a single recorder window at a time and reports the send of its take; Changed is
    /// raised whenever availability or recording state may have moved.
    /// </summary>
    public class RecordFeedbackSession : IRecordFeedbackSession, IRecordFeedbackDialogService
    {
        private readonly IHelpCenterConfigProvider configuration;
        private readonly ISharedSettingsRepository settings;
        private readonly IRecordFeedbackWindowService windows;
        private readonly IMessageBoxDialogService messageBoxes;
        private readonly IFeedbackUploadCoordinator uploads;
        private readonly IGA4Analytics analytics;
        private readonly Func<RecordFeedbackViewModel> createViewModel;
        private readonly bool offersPopOver;

        private readonly string languageCode;

        // The view model of the recorder that is open, or null.
        private RecordFeedbackViewModel recording;

        // The window the recorder currently lives in, or null while it is
        // closed. Its owner tells which window the recording belongs to.
        private Window openRecorder;

        // The take whose upload was cancelled; it is reported once the
        // coordinator says the upload has finished.
        private FeedbackSubmission sending;

        public RecordFeedbackSession(IHelpCenterConfigProvider configuration, IUILanguageStore languageStore,
            ISharedSettingsRepository settings, IRecordFeedbackWindowService windows,
            IMessageBoxDialogService messageBoxes, IFeedbackUploadCoordinator uploads, IGA4Analytics analytics,
            Func<RecordFeedbackViewModel> createViewModel, bool offersPopOver)
        {
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
            this.windows = windows ?? throw new ArgumentNullException(nameof(windows));
            this.messageBoxes = messageBoxes ?? throw new ArgumentNullException(nameof(messageBoxes));
            this.uploads = uploads ?? throw new ArgumentNullException(nameof(uploads));
            this.analytics = analytics ?? throw new ArgumentNullException(nameof(analytics));
            this.createViewModel = createViewModel ?? throw new ArgumentNullException(nameof(createViewModel));
            this.offersPopOver = offersPopOver;

            // A null language store or an empty code falls back to the UI culture of the current
            // thread.
            this.languageCode = languageStore?.GetLanguage().LangCode;
            if (string.IsNullOrEmpty(this.languageCode))
            {
                // No language chosen: use the UI culture of the current thread.
                this.languageCode = Thread.CurrentThread.CurrentUICulture.Name;
            }

            // Configuration changes are passed on as this session's Changed, since IsAvailable and
            // IsPopOverAvailable read the configuration each time.
            configuration.Changed += (_, _) => Changed?.Invoke(this, System.EventArgs.Empty);
        }

        public event EventHandler Changed;

        public bool IsAvailable
        {
            get
            {
                // A missing configuration counts as disabled; both the configuration flag and
                // machine support must hold.
                return (this.Configuration?.IsInAppFeedbackRecorderEnabled ?? false) && CanCapture;
            }
        }

        public bool IsPopOverAvailable
        {
            get
            {
                // Needs both the constructor flag and the configuration flag; a missing
                // configuration means no pop-over.
                return this.offersPopOver && (this.Configuration?.ShowFeedbackPopOver ?? false);
            }
        }

        public bool IsRecording => this.recording?.IsCapturing ?? false;

        // Whether this machine can record the screen at all.
        protected virtual bool CanCapture => CaptureSupported.Value;

        public bool IsRecordingIn(Window window)
        {
            // Compares the recorder window's owner by reference, so a null window matches a
            // recorder with no owner.
            return IsRecording && BelongsTo(window);
        }

        public bool HasUnsentTakeIn(Window window)
        {
            return (this.recording?.HasUnsentTake ?? false) && BelongsTo(window);
        }

        private bool BelongsTo(Window window)
        {
            return ReferenceEquals(this.openRecorder?.Owner, window);
        }

        public bool TryTakeGreeting()
        {
            bool owed = false;

            // Read and update under the settings lock, so that of two callers at the
            // same moment only one is told that today is new.
            this.settings.ReadWriteAtomic((IRecordFeedbackGreetingSettings greeting) =>
            {
                // Only the date part is compared, so the first call on each local calendar day
                // returns true and later ones false.
                owed = greeting.LastGreetedLocalDate.Date != DateTime.Today;
                if (owed)
                {
                    greeting.LastGreetedLocalDate = DateTime.Today;
                }
            });

            return owed;
        }

        public void ShowRecordFeedbackDialog(string entryPoint, string negativeRatePageUrl = null)
        {
            this.analytics.TrackRecordFeedback("record_feedback");

            Open(new RecordFeedbackParameters(entryPoint, negativeRatePageUrl));
        }

        private void ShowRecordFeedbackReview(FeedbackSubmission take)
        {
            if (take == null)
            {
                return;
            }

            // Reopen the recorder with the take that was not sent.
            Open(new RecordFeedbackParameters(take.EntryPoint), viewModel => viewModel.Resume(take));
        }

        // Open the recorder, or bring the one already open to the front.
        private void Open(RecordFeedbackParameters parameters, Action<RecordFeedbackViewModel> resume = null)
        {
            // Activate only brings an open recorder to the front; the parameters and resume action
            // are then dropped, so a second take never replaces the first.
            this.openRecorder?.Activate();

            if (this.openRecorder != null)
            {
                return;
            }

            RecordFeedbackViewModel viewModel = this.createViewModel();

            Window window = this.windows.ShowRecordFeedbackWindow(viewModel, parameters);
            // A null window means nothing is followed and the resume action never runs.
            if (window == null)
            {
                return;
            }

            // Followed before anything is resumed into it, so the moment it asks is heard.
            Follow(viewModel, window);

            // The resume action runs last, after the handlers are attached, so state changes it
            // causes raise Changed.
            resume?.Invoke(viewModel);
        }

        private void Follow(RecordFeedbackViewModel viewModel, Window window)
        {
            this.recording = viewModel;
            this.openRecorder = window;

            viewModel.StateChanged += OnStateChanged;
            viewModel.SendRequested += OnSendRequested;

            // Unsubscribing on close lets a later Open follow a new view model without the old one
            // raising events here.
            window.Closed += (_, _) =>
            {
                viewModel.StateChanged -= OnStateChanged;
                viewModel.SendRequested -= OnSendRequested;

                this.recording = null;
                this.openRecorder = null;
                this.Changed?.Invoke(this, System.EventArgs.Empty);
            };
        }

        private GaldeTixResult Ask(string message, GaldeTixImage image,
            string firstButton, string secondButton, string thirdButton)
        {
            return this.messageBoxes.ShowMessageBox(message, EldaNix.ApplicationName,
                image, firstButton, secondButton, thirdButton);
        }

        private void OnSendRequested(object sender, FeedbackSubmission take)
        {
            // Closing first clears recording and openRecorder through the Closed handler, so Send
            // starts with no recorder open.
            this.openRecorder?.Close();

            Send(take);
        }

        // Shows the progress of the send. If it is left before the upload has finished,
        // the upload is cancelled and the outcome is reported once the coordinator says
        // it has finished.
        protected void Send(FeedbackSubmission take, bool resend = false)
        {
            FeedbackSendOperationViewModel send = new(this.uploads, take, resend);

            this.windows.ShowSendProgress(send);

            // The progress view was left early: the take is kept and the result is reported later
            // from the coordinator's Finished event.
            if (!send.HasFinished)
            {
                this.sending = take;
                // Subscribed before Cancel so a Finished raised during Cancel is still heard.
                this.uploads.Finished += OnSendFinished;
                this.uploads.Cancel();

                return;
            }

            Report(take, send.Finish);
        }

        private void OnSendFinished(object sender, FeedbackUploadFinishedEventArgs e)
        {
            // Handles one finish only; each early exit from Send subscribes again.
            this.uploads.Finished -= OnSendFinished;

            FeedbackSubmission take = this.sending;
            this.sending = null;

            Report(take, e.Finish);
        }

        // Tells the user how the send ended. A sent take is deleted; any other
        // take is shown again in the recorder unless it is sent once more.
        private void Report(FeedbackSubmission take, FeedbackUploadFinish finish)
        {
            // Analytics always records the send, with delivered true only for a completed upload.
            TrackSend(take, finish == FeedbackUploadFinish.Completed);

            if (finish == FeedbackUploadFinish.Completed)
            {
                bool saved = FeedbackTakeReporting.ReportSent(take, this.Ask);
                TrackSave(saved);
                // A completed take is deleted even when the user saved a copy, so it is never
                // reopened.
                FeedbackTakeReporting.Delete(take);

                return;
            }

            if (finish == FeedbackUploadFinish.Cancelled)
            {
                bool saved = FeedbackTakeReporting.ReportCancelled(take, this.Ask);
                TrackSave(saved);
            }
            else
            {
                bool retry = false;
                bool saveFailure = FeedbackTakeReporting.ReportFailure(take, this.Ask, () => retry = true);
                TrackSave(saveFailure);

                if (retry)
                {
                    // A retry starts a new send and returns, so the review is only shown once the
                    // user stops retrying.
                    Send(take, resend: true);

                    return;
                }
            }

            // Cancelled and failed-without-retry takes reopen in the recorder, unless another
            // recorder is already open.
            ShowRecordFeedbackReview(take);
        }

        private void TrackSend(FeedbackSubmission take, bool delivered)
        {
            this.analytics.TrackRecordFeedback("send_recording", take?.IncludeDocument ?? false,
                !string.IsNullOrWhiteSpace(take?.ReplyToEmail), delivered);
        }

        private void TrackSave(bool saved)
        {
            if (saved)
            {
                this.analytics.TrackRecordFeedback("save_video");
            }
        }

        private HelpCenterConfiguration Configuration => this.configuration.GetHelpCenterConfig(this.languageCode);

        private void OnStateChanged(object sender, RecordFeedbackState state)
        {
            this.Changed?.Invoke(this, System.EventArgs.Empty);
        }

        // Asked once per run and remembered.
        private static readonly Lazy<bool> CaptureSupported = new(() => QuareFen.ScreenRecording.ScreenRecorder.IsSupported);
    }
}
