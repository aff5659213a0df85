/*
 * Hosts the feedback recording dialog over a target window and follows the view model's state.
 * During the countdown and recording it hides itself and shows separate countdown, frame and
 * toolbar windows, each passed to ExcludeFromCapture. In review it plays the take in an embedded
 * WebView2 page. The constructor gives the target's handle to the view model and subscribes to the
 * target's move, resize and state events, so the dialog and its helper windows follow the target.
 * OnClosed closes the helper windows, disposes the view model and removes every handler the
 * constructor added except Closing and Closed.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Web.WebView2.Core;
using QuareFen.Feedback;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.ScreenRecording;
using MiraLor.Controls.Dialogs.ViewModels;
using MiraLor.Feedback;

namespace MiraLor.Controls.Dialogs.Views
{
    /// <summary>
    /// Records a take of the target window for feedback and lets the user watch it back before sending
    /// (or discarding) it.
    /// </summary>
    public partial class RecordFeedbackWindow : TileWindow, IDialogWindow
    {
        /// <summary>
        /// Gap, in device-independent units, left between the bottom of the owner's content and
        /// this window while capturing.
        /// </summary>
        private const double BottomMargin = 24;
        /// <summary>
        /// Virtual host name that LoadPreview maps to the take's folder; it must match the host in
        /// the address given to the preview page.
        /// </summary>
        private const string PreviewHost = "feedback.take";
        private const string AboutBlank = "about:blank";

        private readonly RecordFeedbackViewModel viewModel;
        private readonly Window owner;
        /// <summary>
        /// Helper windows are created on first show, then only hidden and shown again until the
        /// window closes.
        /// </summary>
        private RecordingAreaOverlay overlay;
        private RecordingToolbarWindow toolbar;
        private CountdownOverlayWindow countdown;
        /// <summary>
        /// Set in OnClosing only after the view model allows closing; the state handler and the
        /// async preview load check it, because they can run after closing has begun.
        /// </summary>
        private bool closing;

        public RecordFeedbackWindow(RecordFeedbackViewModel viewModel, Window target)
        {
            this.viewModel = viewModel ?? throw new ArgumentNullException("viewModel");
            InitializeComponent();
            DataContext = viewModel;

            owner = target ?? throw new ArgumentNullException("target");
            Owner = owner;
            // EnsureHandle creates the target's native handle if needed, so the view model gets a
            // valid handle even before the target is shown.
            viewModel.Initialize(new WindowInteropHelper(target).EnsureHandle(), target.DataContext);

            ShowSimulatedSendingState();
            viewModel.StateChanged += OnViewModelStateChanged;
            owner.StateChanged += OnTargetStateChanged;
            owner.LocationChanged += OnTargetMoved;
            owner.SizeChanged += OnTargetResized;
            SizeChanged += OnOwnSizeChanged;
            Closing += OnClosing;
            Closed += OnClosed;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // This window's own handle exists only from SourceInitialized on, so it is passed here
            // rather than in the constructor.
            viewModel.UseDialogWindow(new WindowInteropHelper(this).Handle);
        }

        private void OnTargetStateChanged(object sender, EventArgs e)
        {
            // Leaving the minimised state moves the content again, so the dialog is placed anew.
            // The frame reappears only while recording is live and not paused.
            bool minimized = ((Window) sender).WindowState == WindowState.Minimized;
            if (!minimized)
                PlaceOverOwner();

            viewModel.IsTargetWindowMinimized = minimized;
            ShowRecordedArea(viewModel.State == RecordFeedbackState.Recording && !viewModel.IsRecordingPaused);
        }

        private void ShowRecordedArea(bool show)
        {
            // No frame is drawn when the system already frames the capture.
            if (!show || viewModel.SystemDrawsRecordingFrame)
            {
                overlay?.Hide();
                return;
            }

            ScreenArea? area = viewModel.CapturedArea;
            if (!area.HasValue)
                return;

            // A new helper window's handle is excluded from capture before its first Show.
            if (overlay == null)
            {
                overlay = new RecordingAreaOverlay();
                IntPtr handle = new WindowInteropHelper(overlay).EnsureHandle();
                viewModel.ExcludeFromCapture(handle);
            }

            overlay.Track(area.Value);
            overlay.Show();
        }

        private void ShowCountdown(bool show)
        {
            if (!show)
            {
                countdown?.Hide();
                return;
            }

            ScreenArea? area = viewModel.CapturedArea;
            if (!area.HasValue)
                return;

            if (countdown == null)
            {
                // Unlike the frame and toolbar, which add a no-activate style, the countdown is
                // owned by this dialog and activated after it is shown.
                countdown = new CountdownOverlayWindow { DataContext = viewModel, Owner = this };
                IntPtr handle = new WindowInteropHelper(countdown).EnsureHandle();
                viewModel.ExcludeFromCapture(handle);
            }

            countdown.Cover(area.Value);
            countdown.Show();
            countdown.Activate();
        }

        private void ShowToolbar(bool show)
        {
            if (!show)
            {
                toolbar?.Hide();
                return;
            }

            if (toolbar == null)
            {
                toolbar = new RecordingToolbarWindow { DataContext = viewModel };
                IntPtr handle = new WindowInteropHelper(toolbar).EnsureHandle();
                viewModel.ExcludeFromCapture(handle);
            }

            // Shown before it can be placed: ActualWidth is not valid for a window
            // that has never been shown.
            toolbar.Show();
            PlaceToolbar();
        }

        private void FlushRender()
        {
            // Lets pending rendering complete before going on.
            Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.Render);
        }

        private void PlaceToolbar()
        {
            if (toolbar == null || !toolbar.IsVisible)
                return;

            ScreenArea? area = viewModel.CapturedArea;
            // With no captured area, the toolbar falls back to the primary display's work area.
            if (!area.HasValue)
                toolbar.PlaceOnPrimaryDisplay();
            else
                toolbar.PlaceOver(area.Value, viewModel.CapturedWorkArea);
        }

        private void TrackRecordedArea()
        {
            // Only a frame that is on screen is moved; a hidden one is placed again when
            // ShowRecordedArea shows it.
            if (overlay == null || !overlay.IsVisible)
                return;

            ScreenArea? area = viewModel.CapturedArea;
            if (area.HasValue)
                overlay.Track(area.Value);
        }

        private bool OwnerCanTakeTheForeground
        {
            // Focus is handed back to the target only when it is visible and not minimised.
            get { return owner.IsVisible && !viewModel.IsTargetWindowMinimized; }
        }

        private void OnViewModelStateChanged(object sender, RecordFeedbackState state)
        {
            if (closing)
                return;

            // Order matters. Windows needed for the new state are shown first, then this dialog is
            // hidden or shown and rendered, and only then are the others hidden. For example,
            // going from Recording to Review shows and activates this dialog before the toolbar
            // and frame are hidden.
            bool recording = state == RecordFeedbackState.Recording;
            bool countingDown = state == RecordFeedbackState.CountingDown;
            if (recording)
            {
                ShowRecordedArea(true);
                ShowToolbar(true);
            }

            if (countingDown)
                ShowCountdown(true);

            PlaceOverOwner();
            FlushRender();

            bool screenOutOfTheWay = recording || countingDown;
            // While recording, the target is activated so it keeps the keyboard while this dialog
            // is hidden.
            Visibility = screenOutOfTheWay ? Visibility.Hidden : Visibility.Visible;
            if (!screenOutOfTheWay)
                Activate();
            else if (recording && OwnerCanTakeTheForeground)
                owner.Activate();

            FlushRender();
            if (!recording)
            {
                ShowRecordedArea(false);
                ShowToolbar(false);
            }
            if (!countingDown)
                ShowCountdown(false);

            // Review loads the take; every other state blanks a preview that is visible.
            if (state == RecordFeedbackState.Review)
                LoadPreview();
            else
                ReleasePreview();
        }

        /// <summary>
        /// Attaches OnPreviewMessage only once, however often review is entered.
        /// </summary>
        private bool previewWired;

        private async void LoadPreview()
        {
            PreviewError.Visibility = Visibility.Collapsed;

            string take = viewModel.RecordedFilePath;
            if (string.IsNullOrEmpty(take))
                return;

            try
            {
                await PreviewPlayer.EnsureCoreWebView2Async();
                // The await can resume after closing has begun, after the state has left Review,
                // or after a new take has been recorded; in each case the load stops without
                // touching the view.
                if (closing || viewModel.State != RecordFeedbackState.Review || take != viewModel.RecordedFilePath)
                    return;

                // Serves the take's folder under PreviewHost, so the page can load the file by
                // name. The file name is escaped so that names with spaces still form a valid
                // address.
                PreviewPlayer.CoreWebView2.SetVirtualHostNameToFolderMapping(PreviewHost,
                    Path.GetDirectoryName(take), CoreWebView2HostResourceAccessKind.DenyCors);

                if (!previewWired)
                {
                    previewWired = true;
                    PreviewPlayer.CoreWebView2.WebMessageReceived += OnPreviewMessage;
                }

                PreviewPlayer.Visibility = Visibility.Visible;
                PreviewPlayer.NavigateToString(
                    FeedbackTakePage.CreateHtml("https://feedback.take/" + Uri.EscapeDataString(Path.GetFileName(take)),
                                                SharedStrings.RecordFeedbackPreviewPlay,
                                                SharedStrings.RecordFeedbackPreviewPause,
                                                SharedStrings.RecordFeedbackPreviewPosition));
            }
            catch (Exception exception)
            {
                if (closing)
                    return;
                // Setup failures are logged and shown as the localized unavailable text, except
                // while closing.
                ShowPreviewUnavailable("The take could not be previewed.", exception);
            }
        }

        private void OnPreviewMessage(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // Any message posted by the preview page is treated as a playback failure, and its
            // text is logged as the reason.
            ShowPreviewUnavailable(e.TryGetWebMessageAsString(), null);
        }

        private void ReleasePreview()
        {
            // Nothing to release if WebView2 never started or the player is already hidden.
            if (PreviewPlayer.CoreWebView2 == null || PreviewPlayer.Visibility != Visibility.Visible)
                return;

            PreviewPlayer.Visibility = Visibility.Hidden;
            // Loading a blank page unloads the player page, so the take stops playing.
            PreviewPlayer.CoreWebView2.Navigate(AboutBlank);
            FlushRender();
        }

        private void ShowPreviewUnavailable(string reason, Exception exception = null)
        {
            Log.WriteError("RecordFeedbackWindow", reason, exception);
            PreviewError.Text = SharedStrings.RecordFeedbackPreviewUnavailable;
            PreviewError.Visibility = Visibility.Visible;
        }

        // Testing aid.
        private void ShowSimulatedSendingState()
        {
            // Copies the shared test switches into the checkboxes when the dialog is built.
            SlowSendingCheckBox.IsChecked = FeedbackTestHooks.SlowSending;
            FailSendingCheckBox.IsChecked = FeedbackTestHooks.FailSending;
        }

        private void OnSimulateSlowSending(object sender, RoutedEventArgs e)
        {
            FeedbackTestHooks.SlowSending = ((CheckBox) sender).IsChecked == true;
        }

        private void OnSimulateSendFailure(object sender, RoutedEventArgs e)
        {
            FeedbackTestHooks.FailSending = ((CheckBox) sender).IsChecked == true;
        }

        private void OnSaveVideo(object sender, RoutedEventArgs e)
        {
            // A non-null return is error text and is shown in the preview error line.
            string saveError = FeedbackTakeReporting.Save(viewModel.RecordedFilePath, this);
            if (saveError != null)
            {
                PreviewError.Text = saveError;
                PreviewError.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Each move or resize of the target repositions the frame, the toolbar and this dialog.
        /// </summary>
        private void OnTargetMoved(object sender, EventArgs e)
        {
            TrackRecordedArea();
            PlaceToolbar();
            PlaceOverOwner();
        }

        private void OnTargetResized(object sender, SizeChangedEventArgs e)
        {
            TrackRecordedArea();
            PlaceToolbar();
            PlaceOverOwner();
        }

        private void OnOwnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            PlaceOverOwner();
        }

        /// <summary>
        /// Places the window over the owner's content area: centred, or near its bottom while capturing.
        /// </summary>
        private void PlaceOverOwner()
        {
            FrameworkElement content = (Owner?.Content) as FrameworkElement;
            // Before layout the content has no width, so placing would use wrong sizes.
            if (content == null || content.ActualWidth <= 0)
                return;

            PresentationSource source = PresentationSource.FromVisual(Owner);
            if (source == null)
                return;

            Point topLeft = content.PointToScreen(new Point(0, 0));
            // The content's corner comes back in screen pixels and is turned into
            // device-independent units, the units Left and Top use.
            Matrix fromDeviceIndependent = source.CompositionTarget.TransformFromDevice;
            topLeft = fromDeviceIndependent.Transform(topLeft);
            Left = topLeft.X + (content.ActualWidth - ActualWidth) / 2;
            // Example: content 800×600 with its corner at (100, 50) and a 400×200 window gives
            // Left = 100 + (800 − 400)/2 = 300. Top is 50 + 600 − 200 − 24 = 426 while capturing,
            // and 50 + (600 − 200)/2 = 250 otherwise.
            Top = viewModel.IsCapturing
                ? topLeft.Y + content.ActualHeight - ActualHeight - BottomMargin
                : topLeft.Y + (content.ActualHeight - ActualHeight) / 2;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // When the view model refuses, helper windows and the preview are left alone; this
            // handler never sets e.Cancel itself.
            if (!viewModel.CanCloseDialog())
                return;

            closing = true;
            countdown?.Close();
            toolbar?.Close();
            overlay?.Close();
            if (previewWired)
            {
                PreviewPlayer.Visibility = Visibility.Hidden;
                FlushRender();
            }

            PreviewPlayer.Dispose();
            FlushRender();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Repeats the helper window cleanup, since OnClosing skips it when CanCloseDialog
            // returns false.
            countdown?.Close();
            toolbar?.Close();
            overlay?.Close();
            viewModel.Dispose();

            owner.StateChanged -= OnTargetStateChanged;
            owner.LocationChanged -= OnTargetMoved;
            owner.SizeChanged -= OnTargetResized;
            SizeChanged -= OnOwnSizeChanged;
            viewModel.StateChanged -= OnViewModelStateChanged;

            if (OwnerCanTakeTheForeground)
                owner.Activate();
        }
    }
}
