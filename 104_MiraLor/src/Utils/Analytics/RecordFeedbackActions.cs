namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// Constants for analytics action names used in the multi-step thumbs-down feedback flow.
    /// </summary>
    public static class RecordFeedbackActions
    {
        /// <summary>
        /// Track when the user chooses to record a bug.
        /// </summary>
        public const string RecordFeedback = "record_feedback";

        /// <summary>
        /// Track when user start to record a bug on all platforms.
        /// </summary>
        public const string StartRecording = "start_recording";

        /// <summary>
        /// Track when recording failed for any platform.
        /// </summary>
        public const string RecordingFailed = "recording_failed";

        /// <summary>
        /// Track when user send recording of issue.
        /// </summary>
        public const string SendRecording = "send_recording";

        /// <summary>
        /// Track when user retry to record bug on the completed step.
        /// </summary>
        public const string RecordAgain = "record_again";


        /// <summary>
        /// Track when user clicks on save to device button.
        /// </summary>
        public const string SaveVideo = "save_video";
    }

}
