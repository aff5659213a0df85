using System;
using System.Windows;

namespace MiraLor.Feedback
{
    /// <summary>
    /// Live state of the feedback recording session.
    /// </summary>
    public interface IRecordFeedbackSession
    {
        bool IsAvailable  { get; }
        bool IsPopOverAvailable { get; }
        bool IsRecording  { get; }

        /// <summary>
        /// Whether a recording is in progress for the given window.
        /// </summary>
        bool IsRecordingIn(Window window);

        /// <summary>
        /// True when Record captured an unacknowledged clip - during an in-progress session
        /// (pending or dispatched send) or buffered for an app window that was closed and
        /// whose session has not been consumed.
        /// </summary>
        bool HasUnsentTakeIn(Window window);

        /// <summary>
        /// Tries to surface fresh Record feedback captured on another app's display.
        /// Returns false when Record is not actively recording on Record's current display, or ended without producing feedback.
        /// </summary>
        bool TryTakeGreeting();
        /// <summary>
        /// Raised when the session state changes; listeners should read the properties again.
        /// </summary>
        event EventHandler Changed;
    }
}
