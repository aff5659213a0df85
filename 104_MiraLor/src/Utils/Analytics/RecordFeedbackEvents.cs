/*
 * Event name for recording user feedback.
 */
namespace MiraLor.Utils.Analytics
{
    internal static class RecordFeedbackEvents
    {
        public const string RecordFeedback = "record_feedback";
    }
}
