// Stand-in for the screen and audio capture library QuareFen.ScreenRecording, which no part holds. Screen and
// microphone capture is a device and is not rebuilt: ScreenRecorder says that this machine cannot record
// (IsSupported is false), lists no microphone, captures no window and refuses to prepare a take, so the feedback
// recorder that 104 opens on it runs up to its "recording failed" state. Only the members the suite calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace QuareFen.ScreenRecording
{
    /// <summary>
    /// A rectangle on the screen, in device pixels.
    /// </summary>
    public readonly struct ScreenArea
    {
        public ScreenArea(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public int Left { get; }

        public int Top { get; }

        public int Width { get; }

        public int Height { get; }
    }

    /// <summary>
    /// A microphone the take can record from.
    /// </summary>
    public sealed class AudioInputDevice
    {
        public AudioInputDevice(string id, string name, bool isDefault)
        {
            Id = id;
            Name = name;
            IsDefault = isDefault;
        }

        public string Id { get; }

        public string Name { get; }

        public bool IsDefault { get; }
    }

    /// <summary>
    /// Whether the system lets the application use the microphone.
    /// </summary>
    public enum MicrophoneAccess
    {
        Unknown,
        Allowed,
        Denied,
    }

    /// <summary>
    /// Why a take ended.
    /// </summary>
    public enum RecordingStopReason
    {
        Stopped,
        LimitReached,
        Canceled,
        Failure,
    }

    public sealed class RecordingFinishedEventArgs : EventArgs
    {
        public RecordingFinishedEventArgs(RecordingStopReason reason, string error = null)
        {
            Reason = reason;
            Error = error;
        }

        public RecordingStopReason Reason { get; }

        /// <summary>The failure's text when <see cref="Reason"/> is <see cref="RecordingStopReason.Failure"/>.</summary>
        public string Error { get; }
    }

    /// <summary>
    /// How long and how large a take may grow.
    /// </summary>
    public sealed class RecordingLimits
    {
        public RecordingLimits(TimeSpan maxDuration, long maxBytes)
        {
            MaxDuration = maxDuration;
        }

        public TimeSpan MaxDuration { get; }
    }

    /// <summary>
    /// Records one window of the screen, with or without a microphone, into a video file.
    /// </summary>
    public interface IScreenRecorder : IDisposable
    {
        RecordingLimits Limits { get; }

        /// <summary>True when the take follows the window (and pauses while it is minimised).</summary>
        bool FollowsWindow { get; }

        /// <summary>True when the system draws its own frame around the captured area.</summary>
        bool SystemDrawsRecordingFrame { get; }

        event EventHandler<TimeSpan> Elapsed;

        event EventHandler<RecordingFinishedEventArgs> Finished;

        event EventHandler AudioInputDevicesChanged;

        event EventHandler MicrophoneAccessChanged;

        IReadOnlyList<AudioInputDevice> GetAudioInputDevices();

        MicrophoneAccess GetMicrophoneAccess();

        Task<bool> RequestMicrophoneAccessAsync();

        void OpenMicrophonePrivacySettings();

        ScreenArea? GetCapturedAreaOnScreen(IntPtr window);

        ScreenArea? GetWorkAreaOnScreen(IntPtr window);

        void SetWindowExcludedFromCapture(IntPtr window, bool excluded);

        void Prepare(IntPtr window, string outputPath, string microphoneId);

        void Start();

        void Stop();

        void Cancel();

        void Suspend();

        void Resume();

        void SetMicrophoneMuted(bool muted);
    }

    /// <summary>
    /// The stand-in recorder: no capture device stands behind it.
    /// </summary>
    public sealed class ScreenRecorder : IScreenRecorder
    {
        // Five minutes and 60 MB, the limits the suite registers for its feedback takes.
        private static readonly RecordingLimits DefaultLimits = new RecordingLimits(TimeSpan.FromMinutes(5), 60L * 1024 * 1024);

        public ScreenRecorder()
            : this(DefaultLimits)
        {
        }

        public ScreenRecorder(RecordingLimits limits)
        {
            Limits = limits ?? throw new ArgumentNullException(nameof(limits));
        }

        /// <summary>Whether this machine can record its screen: the stand-in cannot.</summary>
        public static bool IsSupported => false;

        public RecordingLimits Limits { get; }

        public bool FollowsWindow => true;

        public bool SystemDrawsRecordingFrame => false;

        public event EventHandler<TimeSpan> Elapsed { add { } remove { } }

        public event EventHandler<RecordingFinishedEventArgs> Finished { add { } remove { } }

        public event EventHandler AudioInputDevicesChanged { add { } remove { } }

        public event EventHandler MicrophoneAccessChanged { add { } remove { } }

        public IReadOnlyList<AudioInputDevice> GetAudioInputDevices() => Array.Empty<AudioInputDevice>();

        public MicrophoneAccess GetMicrophoneAccess() => MicrophoneAccess.Unknown;

        public Task<bool> RequestMicrophoneAccessAsync() => Task.FromResult(false);

        public void OpenMicrophonePrivacySettings()
        {
            Process.Start(new ProcessStartInfo("ms-settings:privacy-microphone") { UseShellExecute = true });
        }

        public ScreenArea? GetCapturedAreaOnScreen(IntPtr window) => null;

        public ScreenArea? GetWorkAreaOnScreen(IntPtr window) => null;

        public void SetWindowExcludedFromCapture(IntPtr window, bool excluded)
        {
            // Nothing is captured, so there is nothing to exclude a window from.
        }

        public void Prepare(IntPtr window, string outputPath, string microphoneId)
        {
            throw new NotSupportedException("Screen recording is not available: no capture device stands behind this recorder.");
        }

        public void Start()
        {
            throw new InvalidOperationException("No take has been prepared.");
        }

        public void Stop()
        {
        }

        public void Cancel()
        {
        }

        public void Suspend()
        {
        }

        public void Resume()
        {
        }

        public void SetMicrophoneMuted(bool muted)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// What a take captures. The suite registers one (the display) and asks it nothing.
    /// </summary>
    public interface ICaptureScope
    {
    }

    /// <summary>
    /// The whole display as the capture scope.
    /// </summary>
    public sealed class DisplayCaptureScope : ICaptureScope
    {
    }
}
