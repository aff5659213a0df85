/*
 * Records a screen video of a target window as user feedback, with optional microphone audio, and
 * then lets the user review, retry, discard or send it. Initialize supplies the window and
 * document source. StartCommand takes a cross-process lock, asks for microphone access, and runs a
 * one-second countdown while the recorder prepares, then starts recording. Recorder events are
 * marshalled to the UI dispatcher through OnUi and move the dialog to Review, Ready or Failed. The
 * State setter releases the lock and toggles capture exclusion of the dialog window on every
 * transition. Sending can first create a document copy, then raises SendRequested unless another
 * upload is running.
 */
using QuareFen;
using QuareFen.Feedback;
using QuareFen.Core;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using QuareFen.Reactive;
using QuareFen.ScreenRecording;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Feedback;
using MiraLor.Controls.RecordFeedback;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace MiraLor.Controls.Dialogs.ViewModels;

public class RecordFeedbackViewModel : DialogAware, IDisposable
{
	/// <summary>
	/// Seconds shown before recording begins; BeginCountdownAsync starts the counter at this same
	/// value, 3.
	/// </summary>
	public const int CountdownStart = 3;
	private const string RecordingMutexName = "Local\\QuareFen.Office.Recording";
	/// <summary>
	/// IsTimeRunningOut turns true once Remaining is at or below this during Recording, e.g. max
	/// 5:00 and elapsed 4:31 gives 0:29 left, so the warning shows.
	/// </summary>
	private static readonly TimeSpan WarnWhenLeft = TimeSpan.FromSeconds(30);
	private readonly IScreenRecorder recorder;
	private readonly IFeedbackSubmissionService submission;
	private readonly IFeedbackUploadCoordinator uploads;
	private readonly IFeedbackTelemetry telemetry;
	private readonly FeedbackFolders folders;
	private readonly IMessageBoxDialogService messageBoxes;
	private readonly IGA4Analytics analytics;
	private readonly DispatcherTimer countdownTimer;
	private readonly Dispatcher dispatcher;
	private RecordFeedbackState state;
	private IReadOnlyList<AudioInputDevice> microphones;
	private AudioInputDevice selectedMicrophone;
	private TimeSpan elapsed;
	private int countdown;
	private bool isTargetWindowMinimized;
	private IntPtr targetWindowHandle;
	private object documentSource;
	/// <summary>
	/// Set only by the public SelectedMicrophone setter; RefreshMicrophones uses it to keep the
	/// user's device by Id across list refreshes, and never sets it itself.
	/// </summary>
	private bool microphoneChosenByUser;
	private bool isMicrophoneEnabled;
	private bool includeDocument;
	/// <summary>
	/// Path of a frozen document copy, made during SendAsync or restored by Resume; deleted
	/// together with the video in DeleteTake.
	/// </summary>
	private string documentCopyPath;
	/// <summary>
	/// True while SendAsync awaits the document copy, so a second send request during that await
	/// returns at once.
	/// </summary>
	private bool freezingDocument;
	private string replyToEmail;
	private string negativeRatePageUrl;
	private bool isMicrophoneMuted;
	private bool isMicrophoneBlocked;
	private bool disposed;
	/// <summary>
	/// Zero until UseDialogWindow is called; SetExcludedFromCapture ignores a zero handle.
	/// </summary>
	private IntPtr dialogWindowHandle;
	/// <summary>
	/// Held from the start of the countdown until State leaves the capturing states; null when not
	/// held.
	/// </summary>
	private IDisposable recordingLock;
	public event EventHandler<RecordFeedbackState> StateChanged;

	public event EventHandler<FeedbackSubmission> SendRequested;

	public ICommand StartCommand { get; }

	public ICommand StopCommand { get; }

	public ICommand CancelCommand { get; }

	public ICommand RetryCommand { get; }

	public ICommand DiscardCommand { get; }

	public ICommand SendCommand { get; }

	public ICommand CloseCommand { get; }

	public ICommand WriteFeedbackInsteadCommand { get; }

	public ICommand OpenMicrophoneSettingsCommand { get; }

	public ICommand ToggleMicrophoneCommand { get; }

	public IReadOnlyList<RecordFeedbackPoint> Points { get; }

	public bool IsMicrophoneEnabled
	{
		get
		{
			return isMicrophoneEnabled;
		}
		set
		{
			if (SetProperty(ref isMicrophoneEnabled, value, "IsMicrophoneEnabled"))
			{
				// Both properties derive from this flag, so bound views must re-read them.
				RaisePropertyChanged("IsSilentByChoice");
				RaisePropertyChanged("MicrophoneMoniker");
			}
		}
	}

	public bool CanChooseMicrophone => !IsMicrophoneBlocked;

	public bool IsSilentByChoice
	{
		get
		{
			// A microphone turned off by the user counts as a choice; a system-blocked one does
			// not.
			if (!IsMicrophoneEnabled)
			{
				return !IsMicrophoneBlocked;
			}
			return false;
		}
	}

	public IReadOnlyList<AudioInputDevice> Microphones
	{
		get
		{
			return microphones;
		}
		private set
		{
			if (SetProperty(ref microphones, value, "Microphones"))
			{
				RaisePropertyChanged("HasMicrophone");
				RaisePropertyChanged("HasMicrophoneChoice");
				RaisePropertyChanged("HasNoMicrophone");
			}
		}
	}

	/// <summary>
	/// These read Microphones.Count, so the constructor fills Microphones through
	/// RefreshMicrophones before anything can bind.
	/// </summary>
	public bool HasMicrophoneChoice => Microphones.Count > 1;

	public bool HasMicrophone => Microphones.Count > 0;

	public bool HasNoMicrophone => Microphones.Count == 0;

	public bool IsMicrophoneBlocked
	{
		get
		{
			return isMicrophoneBlocked;
		}
		private set
		{
			if (SetProperty(ref isMicrophoneBlocked, value, "IsMicrophoneBlocked"))
			{
				RaisePropertyChanged("CanChooseMicrophone");
				RaisePropertyChanged("IsSilentByChoice");
			}
		}
	}

	public TimeSpan MaxDuration => recorder.Limits.MaxDuration;

	public string ElapsedText => Format(Elapsed) + " / " + Format(MaxDuration);

	public bool IsTimeRunningOut
	{
		get
		{
			if (State == RecordFeedbackState.Recording)
			{
				return Remaining <= WarnWhenLeft;
			}
			return false;
		}
	}

	/// <summary>
	/// Uses Remaining, so it never shows a negative time.
	/// </summary>
	public string TimeLeftText => string.Format(SharedStrings.RecordFeedbackTimeLeft, Format(Remaining));

	public string MicrophoneMoniker
	{
		get
		{
			if (!IsMicrophoneMuted && IsMicrophoneEnabled)
			{
				return "MicrophoneOutline";
			}
			return "MicrophoneOutlineMute";
		}
	}

	public bool IsMicrophoneMuted
	{
		get
		{
			return isMicrophoneMuted;
		}
		private set
		{
			if (SetProperty(ref isMicrophoneMuted, value, "IsMicrophoneMuted"))
			{
				RaisePropertyChanged("MicrophoneMoniker");
				// The recorder is told only on a real change; StartRecording resets the field
				// directly to skip this call.
				recorder.SetMicrophoneMuted(value);
			}
		}
	}

	public string RecordedFilePath { get; private set; }

	public RecordFeedbackState State
	{
		get
		{
			return state;
		}
		private set
		{
			if (state != value)
			{
				state = value;
				// Any move to Ready, Review or Failed releases the cross-process lock, so another
				// instance can then record.
				if (!IsCapturing)
				{
					ReleaseRecording();
				}
				// Hides the dialog window from the video only while capturing, so the recording
				// does not include the dialog itself.
				SetExcludedFromCapture(dialogWindowHandle, IsCapturing);
				this.StateChanged?.Invoke(this, value);
				RaisePropertyChanged("State");
				RaisePropertyChanged("IsRecordingPaused");
				RaisePropertyChanged("IsTimeRunningOut");
			}
		}
	}

	public AudioInputDevice SelectedMicrophone
	{
		get
		{
			return selectedMicrophone;
		}
		set
		{
			if (SetProperty(ref selectedMicrophone, value, "SelectedMicrophone"))
			{
				// Stays true from then on, so later refreshes try to keep this device.
				microphoneChosenByUser = true;
			}
		}
	}

	public TimeSpan Elapsed
	{
		get
		{
			return elapsed;
		}
		private set
		{
			if (SetProperty(ref elapsed, value, "Elapsed"))
			{
				RaisePropertyChanged("Remaining");
				RaisePropertyChanged("ElapsedText");
				RaisePropertyChanged("TimeLeftText");
				RaisePropertyChanged("IsTimeRunningOut");
			}
		}
	}

	public TimeSpan Remaining
	{
		get
		{
			// Clamped at zero, e.g. max 5:00 and elapsed 5:02 gives 0:00, not a negative span.
			TimeSpan timeSpan = MaxDuration - Elapsed;
			if (!(timeSpan > TimeSpan.Zero))
			{
				return TimeSpan.Zero;
			}
			return timeSpan;
		}
	}

	public int Countdown
	{
		get
		{
			return countdown;
		}
		private set
		{
			SetProperty(ref countdown, value, "Countdown");
		}
	}

	public bool IsTargetWindowMinimized
	{
		get
		{
			return isTargetWindowMinimized;
		}
		set
		{
			// Set from the view; when the recorder follows the window, minimizing during Recording
			// suspends capture and restoring resumes it.
			if (!SetProperty(ref isTargetWindowMinimized, value, "IsTargetWindowMinimized"))
			{
				return;
			}
			RaisePropertyChanged("IsRecordingPaused");
			if (State == RecordFeedbackState.Recording && recorder.FollowsWindow)
			{
				if (value)
				{
					recorder.Suspend();
				}
				else
				{
					recorder.Resume();
				}
			}
		}
	}

	public bool IsCapturing
	{
		get
		{
			// The countdown counts as capturing because the lock is held and the recorder is being
			// prepared.
			if (State != RecordFeedbackState.CountingDown)
			{
				return State == RecordFeedbackState.Recording;
			}
			return true;
		}
	}

	public bool HasUnsentTake => State == RecordFeedbackState.Review;

	public bool IsRecordingPaused
	{
		get
		{
			if (State == RecordFeedbackState.Recording && IsTargetWindowMinimized)
			{
				return recorder.FollowsWindow;
			}
			return false;
		}
	}

	private static string Format(TimeSpan value)
	{
		// Shows only minutes and seconds, e.g. 75 seconds gives "01:15"; an hour component is not
		// shown.
		return value.ToString("mm\\:ss");
	}

	public ScreenArea? CapturedArea => recorder.GetCapturedAreaOnScreen(targetWindowHandle);

	public ScreenArea? CapturedWorkArea => recorder.GetWorkAreaOnScreen(targetWindowHandle);

	public bool SystemDrawsRecordingFrame => recorder.SystemDrawsRecordingFrame;

	public string EntryPoint { get; set; } = "send-feedback-menu";

	/// <summary>
	/// Stores the handle so later State changes can toggle its exclusion, and applies the current
	/// state right away.
	/// </summary>
	public void UseDialogWindow(IntPtr ownWindow)
	{
		dialogWindowHandle = ownWindow;
		SetExcludedFromCapture(ownWindow, IsCapturing);
	}

	/// <summary>
	/// Exclusion set here is permanent; no later state change undoes it.
	/// </summary>
	public void ExcludeFromCapture(IntPtr window)
	{
		SetExcludedFromCapture(window, excluded: true);
	}

	private void SetExcludedFromCapture(IntPtr window, bool excluded)
	{
		// Errors are only reported to telemetry, so a failing exclusion never stops the state
		// change that called it.
		if (!(window == IntPtr.Zero))
		{
			try
			{
				recorder.SetWindowExcludedFromCapture(window, excluded);
			}
			catch (Exception ex)
			{
				telemetry.RecordingFailed(ex.Message);
			}
		}
	}

	public override void OnDialogOpened(IDialogParameters parameters)
	{
		// Other parameter types leave EntryPoint and NegativeRatePageUrl at their current values.
		if (parameters is RecordFeedbackParameters recordFeedbackParameters)
		{
			EntryPoint = recordFeedbackParameters.EntryPoint;
			NegativeRatePageUrl = recordFeedbackParameters.NegativeRatePageUrl;
		}
	}

	public bool CanIncludeDocument
	{
		get
		{
			// True when the service can make a copy, or when a copy already exists on disk, as
			// after Resume.
			if (!submission.CanIncludeDocument)
			{
				return HasDocumentCopy;
			}
			return true;
		}
	}

	private bool HasDocumentCopy
	{
		get
		{
			// Checks the file system on every read, so a deleted copy makes this false.
			if (!string.IsNullOrEmpty(documentCopyPath))
			{
				return System.IO.File.Exists(documentCopyPath);
			}
			return false;
		}
	}

	public bool IncludeDocument
	{
		get
		{
			return includeDocument;
		}
		set
		{
			SetProperty(ref includeDocument, value, "IncludeDocument");
		}
	}

	public string ReplyToEmail
	{
		get
		{
			return replyToEmail;
		}
		set
		{
			if (SetProperty(ref replyToEmail, value, "ReplyToEmail"))
			{
				RaisePropertyChanged("HasReplyToEmail");
			}
		}
	}

	public bool HasReplyToEmail => !string.IsNullOrEmpty(ReplyToEmail);

	public string NegativeRatePageUrl
	{
		get
		{
			return negativeRatePageUrl;
		}
		set
		{
			if (SetProperty(ref negativeRatePageUrl, value, "NegativeRatePageUrl"))
			{
				RaisePropertyChanged("HasWriteFeedbackInstead");
			}
		}
	}

	public bool HasWriteFeedbackInstead => !string.IsNullOrEmpty(NegativeRatePageUrl);

	public RecordFeedbackViewModel(IScreenRecorder recorder, IFeedbackSubmissionService submission, IFeedbackUploadCoordinator uploads, IFeedbackTelemetry telemetry, FeedbackFolders folders, IUserProvider users, IMessageBoxDialogService messageBoxes, IGA4Analytics analytics)
	{
		this.messageBoxes = messageBoxes ?? throw new ArgumentNullException("messageBoxes");
		this.analytics = analytics ?? throw new ArgumentNullException("analytics");
		this.recorder = recorder ?? throw new ArgumentNullException("recorder");
		this.submission = submission ?? throw new ArgumentNullException("submission");
		this.uploads = uploads ?? throw new ArgumentNullException("uploads");
		this.telemetry = telemetry ?? throw new ArgumentNullException("telemetry");
		this.folders = folders ?? throw new ArgumentNullException("folders");
		dispatcher = Dispatcher.CurrentDispatcher;
		// Prefilled only for a logged-in user; otherwise the address stays null.
		replyToEmail = users?.User?.IsLogged == true ? users.User.Email : null;
		RefreshMicrophones();
		recorder.Elapsed += OnRecorderElapsed;
		recorder.Finished += OnRecorderFinished;
		recorder.AudioInputDevicesChanged += OnAudioInputDevicesChanged;
		recorder.MicrophoneAccessChanged += OnMicrophoneAccessChanged;
		// Four intro points; the last shows the maximum duration in minutes, taken from
		// TotalMinutes.
		Points = new RecordFeedbackPoint[4]
		{
			new RecordFeedbackPoint("RecordWindow", SharedStrings.RecordFeedbackScopePoint),
			new RecordFeedbackPoint("ConfidentialInfo", SharedStrings.RecordFeedbackPrivacyPoint),
			new RecordFeedbackPoint("Microphone", SharedStrings.RecordFeedbackVoicePoint),
			new RecordFeedbackPoint("Time", string.Format(SharedStrings.RecordFeedbackDurationPoint, recorder.Limits.MaxDuration.TotalMinutes))
		};
		// Only an explicit Denied blocks the microphone; any other access value leaves it enabled.
		isMicrophoneBlocked = recorder.GetMicrophoneAccess() == MicrophoneAccess.Denied;
		isMicrophoneEnabled = !isMicrophoneBlocked;
		countdownTimer = new DispatcherTimer
		{
			Interval = TimeSpan.FromSeconds(1.0)
		};
		countdownTimer.Tick += delegate
		{
			OnCountdownTick();
		};
		// ObservesProperty re-evaluates each command's CanExecute whenever State raises its change
		// notice.
		StartCommand = new DelegateCommand(StartCountdown, () => State == RecordFeedbackState.Ready).ObservesProperty(() => State);
		// Stop only asks the recorder; the move to Review arrives later through the Finished
		// event.
		StopCommand = new DelegateCommand(recorder.Stop, () => State == RecordFeedbackState.Recording).ObservesProperty(() => State);
		CancelCommand = new DelegateCommand(CancelRecording, () => State == RecordFeedbackState.Recording || State == RecordFeedbackState.CountingDown).ObservesProperty(() => State);
		RetryCommand = new DelegateCommand(Retry, () => State == RecordFeedbackState.Review || State == RecordFeedbackState.Failed).ObservesProperty(() => State);
		DiscardCommand = new DelegateCommand(Discard, () => State == RecordFeedbackState.Review || State == RecordFeedbackState.Failed).ObservesProperty(() => State);
		SendCommand = new DelegateCommand(StartSending, () => State == RecordFeedbackState.Review).ObservesProperty(() => State);
		ToggleMicrophoneCommand = new DelegateCommand(ToggleMicrophone, () => State == RecordFeedbackState.Recording && IsMicrophoneEnabled).ObservesProperty(() => State).ObservesProperty(() => IsMicrophoneEnabled);
		CloseCommand = new DelegateCommand(Close);
		OpenMicrophoneSettingsCommand = new DelegateCommand(recorder.OpenMicrophonePrivacySettings);
		WriteFeedbackInsteadCommand = new DelegateCommand(WriteFeedback, () => HasWriteFeedbackInstead && State == RecordFeedbackState.Ready).ObservesProperty(() => State).ObservesProperty(() => HasWriteFeedbackInstead);
	}

	/// <summary>
	/// Supplies the window handle used by Prepare and the captured-area queries, and the document
	/// source for submission.
	/// </summary>
	public void Initialize(IntPtr targetWindow, object targetDataContext)
	{
		targetWindowHandle = targetWindow;
		documentSource = targetDataContext;
		submission.UseDocumentFrom(targetDataContext);
		RaisePropertyChanged("CanIncludeDocument");
	}

	private void OnMicrophoneAccessChanged(object sender, EventArgs e)
	{
		// Off the UI thread the handler re-posts itself and stops here; once disposed, OnUi
		// returns false and nothing runs.
		if (OnUi(delegate
		{
			OnMicrophoneAccessChanged(sender, e);
		}))
		{
			// Regained access re-enables the microphone only if it was blocked, not if the user
			// had turned it off.
			if (recorder.GetMicrophoneAccess() == MicrophoneAccess.Denied)
			{
				DenyMicrophone();
			}
			else if (IsMicrophoneBlocked)
			{
				IsMicrophoneBlocked = false;
				IsMicrophoneEnabled = true;
			}
		}
	}

	private void WriteFeedback()
	{
		string url = NegativeRatePageUrl;
		RaiseRequestClose(null);
		OpenNegativeRatePage(url);
	}

	protected virtual void OpenNegativeRatePage(string url)
	{
		UriUtils.OpenSafe(url);
	}

	private void DenyMicrophone()
	{
		IsMicrophoneEnabled = false;
		IsMicrophoneBlocked = true;
	}

	private void StartCountdown()
	{
		// The command is synchronous, so the async countdown runs without being awaited.
		BeginCountdownAsync();
	}

	private void ToggleMicrophone()
	{
		IsMicrophoneMuted = !IsMicrophoneMuted;
	}

	private void Close()
	{
		RaiseRequestClose(null);
	}

	private async Task BeginCountdownAsync()
	{
		// The lock is taken before anything else; if another process holds it, a message is shown
		// and the state stays Ready.
		recordingLock = TryLockRecording();
		if (recordingLock == null)
		{
			Refuse(SharedStrings.RecordFeedbackAnotherIsRecording);
			return;
		}
		countdownTimer.Stop();
		Countdown = 3;
		State = RecordFeedbackState.CountingDown;
		// True here means the access prompt is needed: only when the microphone is on and a device
		// exists.
		bool microphoneDenied = IsMicrophoneEnabled && HasMicrophone;
		if (microphoneDenied)
		{
			microphoneDenied = !await recorder.RequestMicrophoneAccessAsync();
		}
		if (microphoneDenied)
		{
			// During the await the dialog may have been disposed or the user may have cancelled
			// back to Ready; then nothing more is done.
			if (!disposed && State == RecordFeedbackState.CountingDown)
			{
				DenyMicrophone();
				// Moving to Ready releases the lock, so the user must press Start again, now
				// without the microphone.
				State = RecordFeedbackState.Ready;
			}
		}
		else if (!disposed && State == RecordFeedbackState.CountingDown)
		{
			// The recorder prepares during the countdown; if Prepare fails the state becomes
			// Failed, and the next tick just stops the timer.
			countdownTimer.Start();
			PrepareRecording();
		}
	}

	private void PrepareRecording()
	{
		try
		{
			// Each attempt gets a new file; the microphone id is null when the microphone is off
			// or none is selected.
			RecordedFilePath = CreateRecordingPath();
			recorder.Prepare(targetWindowHandle, RecordedFilePath, IsMicrophoneEnabled ? SelectedMicrophone?.Id : null);
		}
		catch (Exception ex)
		{
			RecordingFailed(ex.Message);
		}
	}

	private void StartRecording()
	{
		analytics.TrackRecordFeedback("start_recording");
		try
		{
			recorder.Start();
			// Written through the field so the recorder is not called; every new recording starts
			// unmuted.
			isMicrophoneMuted = false;
			RaisePropertyChanged("IsMicrophoneMuted");
			RaisePropertyChanged("MicrophoneMoniker");
			// Elapsed is reset before State so the time text reads 00:00 when Recording begins.
			Elapsed = TimeSpan.Zero;
			State = RecordFeedbackState.Recording;
			// The minimized setter reacts only to changes, so a window already minimized at start
			// is suspended here.
			if (IsRecordingPaused)
			{
				recorder.Suspend();
			}
		}
		catch (Exception ex)
		{
			RecordingFailed(ex.Message);
		}
	}

	private void RecordingFailed(string error)
	{
		telemetry.RecordingFailed(error);
		analytics.TrackRecordFeedback("recording_failed");
		// Failed releases the lock and enables Retry and Discard.
		State = RecordFeedbackState.Failed;
	}

	private void CancelRecording()
	{
		countdownTimer.Stop();
		// While Recording, Cancel leads to a Finished event with reason Canceled, which returns to
		// Ready; during the countdown the state is set here.
		recorder.Cancel();
		if (State == RecordFeedbackState.CountingDown)
		{
			State = RecordFeedbackState.Ready;
		}
	}

	private void Retry()
	{
		analytics.TrackRecordFeedback("record_again");
		RefreshMicrophones();
		// Ready is set before the files are deleted; DeleteTake removes both the video and any
		// document copy.
		State = RecordFeedbackState.Ready;
		DeleteTake();
	}

	/// <summary>
	/// Returns true only on the dispatcher thread of a live view model; from another thread it
	/// queues the given action and returns false.
	/// </summary>
	private bool OnUi(Action again)
	{
		if (!dispatcher.CheckAccess())
		{
			dispatcher.BeginInvoke(again);
			return false;
		}
		return !disposed;
	}

	private void RefreshMicrophones()
	{
		// Keeps the user's earlier device if still present, else the default, else the first, else
		// null, e.g. chosen B with list A(default), C gives A.
		string chosenId = (microphoneChosenByUser ? SelectedMicrophone?.Id : null);
		Microphones = recorder.GetAudioInputDevices();
		AudioInputDevice audioInputDevice = Microphones.FirstOrDefault((AudioInputDevice device) => device.Id == chosenId) ?? Microphones.FirstOrDefault((AudioInputDevice device) => device.IsDefault) ?? Microphones.FirstOrDefault();
		// Set through the field so a refresh never marks the choice as the user's own.
		SetProperty(ref selectedMicrophone, audioInputDevice, "SelectedMicrophone");
	}

	private void Discard()
	{
		// Closes first, then removes the video and document copy.
		RaiseRequestClose(null);
		DeleteTake();
	}

	/// <summary>
	/// Restores a saved take straight into Review without recording; the lock is not taken.
	/// </summary>
	public void Resume(FeedbackSubmission take)
	{
		if (take == null)
		{
			throw new ArgumentNullException("take");
		}
		RecordedFilePath = take.VideoPath;
		Elapsed = take.Duration;
		EntryPoint = take.EntryPoint;
		IncludeDocument = take.IncludeDocument;
		ReplyToEmail = take.ReplyToEmail;
		documentCopyPath = take.DocumentPath;
		documentSource = take.DocumentSource;
		submission.UseDocumentFrom(documentSource);
		RaisePropertyChanged("CanIncludeDocument");
		State = RecordFeedbackState.Review;
	}

	private void StartSending()
	{
		SendAsync();
	}

	private async Task SendAsync()
	{
		if (freezingDocument)
		{
			return;
		}
		// A copy is made only when wanted, not already on disk, and the service can produce one.
		if (IncludeDocument && !HasDocumentCopy && submission.CanIncludeDocument)
		{
			freezingDocument = true;
			string videoPath = RecordedFilePath;
			string copyPath = null;
			try
			{
				copyPath = await submission.CreateDocumentCopyAsync(videoPath, CancellationToken.None);
			}
			catch (Exception ex)
			{
				telemetry.RecordingFailed(ex.Message);
			}
			finally
			{
				freezingDocument = false;
			}
			// During the await the take may have been retried, discarded or replaced; then the
			// fresh copy is removed and nothing is sent.
			if (disposed || State != RecordFeedbackState.Review || RecordedFilePath != videoPath)
			{
				FeedbackTakeReporting.TryDelete(copyPath);
				return;
			}
			// On failure copyPath is null, so HasDocumentCopy is false and the take is sent
			// without a document.
			documentCopyPath = copyPath;
		}
		// The document is flagged only if its copy really exists on disk.
		FeedbackSubmission feedbackSubmission = new FeedbackSubmission(RecordedFilePath, Elapsed, EntryPoint, IncludeDocument && HasDocumentCopy, ReplyToEmail, documentSource, documentCopyPath);
		// With another upload running, the user is told and the take stays in Review to send
		// later.
		if (uploads.IsSending)
		{
			Refuse(SharedStrings.RecordFeedbackAnotherIsSending);
		}
		else
		{
			// Uploading is left to the subscriber; this class only hands over the submission.
			this.SendRequested?.Invoke(this, feedbackSubmission);
		}
	}

	private void Refuse(string message)
	{
		messageBoxes.ShowMessageBox(message, EldaNix.ApplicationName, GaldeTixButton.OK, GaldeTixImage.Exclamation);
	}

	public void Dispose()
	{
		Dispose(disposing: true);
	}

	/// <summary>
	/// The disposed flag is set first so queued OnUi callbacks and pending awaits do nothing;
	/// handlers are removed before Cancel, so its Finished event is not handled.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			disposed = true;
			countdownTimer.Stop();
			recorder.Elapsed -= OnRecorderElapsed;
			recorder.Finished -= OnRecorderFinished;
			recorder.AudioInputDevicesChanged -= OnAudioInputDevicesChanged;
			recorder.MicrophoneAccessChanged -= OnMicrophoneAccessChanged;
			recorder.Cancel();
			recorder.Dispose();
			// Released directly, since State may still be a capturing one.
			ReleaseRecording();
		}
	}

	private void ReleaseRecording()
	{
		// Safe to call repeatedly; later calls find null.
		recordingLock?.Dispose();
		recordingLock = null;
	}

	/// <summary>
	/// WaitOne(0) does not block; returns the held mutex, null if it is held elsewhere, or
	/// Disposable.Empty on error so recording goes on without a lock.
	/// </summary>
	protected virtual IDisposable TryLockRecording()
	{
		try
		{
			CrossProcessSynchronizationMutex crossProcessSynchronizationMutex = new CrossProcessSynchronizationMutex("Local\\QuareFen.Office.Recording");
			if (crossProcessSynchronizationMutex.WaitOne(0))
			{
				return crossProcessSynchronizationMutex;
			}
			crossProcessSynchronizationMutex.Dispose();
			return null;
		}
		catch (Exception e)
		{
			Log.WriteError("RecordFeedbackViewModel", "The recording lock could not be taken.", e);
			return Disposable.Empty;
		}
	}

	protected virtual string CreateRecordingPath()
	{
		// The name is a GUID in "N" format, 32 hex digits without dashes, so each take gets a
		// distinct file under folders.Root.
		return System.IO.Path.Combine(folders.Root, Guid.NewGuid().ToString("N") + ".mp4");
	}

	/// <summary>
	/// From 3, the ticks go to 2, then 1, then start recording, about three seconds; in any other
	/// state the timer just stops.
	/// </summary>
	protected void OnCountdownTick()
	{
		if (State == RecordFeedbackState.CountingDown)
		{
			if (Countdown > 1)
			{
				Countdown--;
				return;
			}
			countdownTimer.Stop();
			StartRecording();
		}
		else
		{
			countdownTimer.Stop();
		}
	}

	private void DeleteTake()
	{
		// Both deletes run even when a path is null; the paths are then cleared so a later Retry
		// or Discard finds nothing left.
		FeedbackTakeReporting.TryDelete(RecordedFilePath);
		FeedbackTakeReporting.TryDelete(documentCopyPath);
		RecordedFilePath = null;
		documentCopyPath = null;
	}

	private void OnAudioInputDevicesChanged(object sender, EventArgs e)
	{
		if (OnUi(delegate
		{
			OnAudioInputDevicesChanged(sender, e);
		}) && State == RecordFeedbackState.Ready)
		{
			RefreshMicrophones();
		}
	}

	private void OnRecorderElapsed(object sender, TimeSpan value)
	{
		if (OnUi(delegate
		{
			OnRecorderElapsed(sender, value);
		}))
		{
			Elapsed = value;
		}
	}

	private void OnRecorderFinished(object sender, RecordingFinishedEventArgs e)
	{
		if (!OnUi(delegate
		{
			OnRecorderFinished(sender, e);
		}))
		{
			return;
		}
		switch (e.Reason)
		{
		// Clears the path, reloads devices and returns to Ready so a new take can start.
		case RecordingStopReason.Canceled:
			RecordedFilePath = null;
			RefreshMicrophones();
			State = RecordFeedbackState.Ready;
			break;
		case RecordingStopReason.Failure:
			RecordingFailed(e.Error);
			break;
		default:
			// Any other reason ends a normal take; CanIncludeDocument is re-raised before Review
			// so the view shows the current value.
			RaisePropertyChanged("CanIncludeDocument");
			State = RecordFeedbackState.Review;
			break;
		}
	}
}
