namespace MiraLor.DialogServices
{
    /// <summary>
    /// Opens the feedback recording dialog.
    /// </summary>
    public interface IRecordFeedbackDialogService
    {
        /// <summary>
        /// Opens "Record a feedback" window. If a recording is in progress for the active report,
        /// the window opens with the current recording step or as a stopped window; the entry point has no
        /// effect other than affecting UET attribution.
        /// </summary>
        /// <param name="entryPoint">
        /// The <c>RecordFeedbackEntryPoint.*</c> identifier of the entry point that opened the dialog
        /// ("help_menu", "banner", "pop_over", …). Forwarded to the Record team via UET.
        /// </param>
        /// <param name="negativeRatePageUrl">
        /// Optional explicit destination for the rating-survey skip. For help entry points callers
        /// pass the URL computed from the regional help-contact settings.
        /// </param>
        void ShowRecordFeedbackDialog(string entryPoint, string negativeRatePageUrl = null);
    }
}
