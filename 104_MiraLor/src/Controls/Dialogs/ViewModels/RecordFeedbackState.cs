/*
 * Five states of the record-feedback flow, where Ready is value zero and so the default.
 */
namespace MiraLor.Controls.Dialogs.ViewModels
{
    public enum RecordFeedbackState
    {
        Ready,
        CountingDown,
        Recording,
        Review,
        Failed,
    }
}
