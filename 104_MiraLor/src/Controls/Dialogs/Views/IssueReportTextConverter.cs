using System;
using System.Globalization;
using QuareFen.IssueReporting;
using QuareFen.Localization.Resources;
using QuareFen.Presentation.IssueReporting;
using MiraLor.Utils.ValueConverters;

namespace MiraLor.Controls.Dialogs.Views
{
    /// <summary>
    /// Which piece of text the Send/Save issue report dialog is asking for.
    /// </summary>
    public enum IssueReportTextRole
    {
        /// <summary>
        /// The dialog title, which differs for sending and saving.
        /// </summary>
        DialogTitle,

        /// <summary>
        /// The introductory text.
        /// </summary>
        Intro,

        /// <summary>
        /// The message shown while a request is in flight.
        /// </summary>
        WorkingTitle,

        /// <summary>
        /// The caption on the button that starts the request.
        /// </summary>
        SendButton,

        /// <summary>
        /// The sentence under the spinner for the current <see cref="IssueReportStep"/>.
        /// </summary>
        ProgressStep,

        /// <summary>
        /// The headline of the result.
        /// </summary>
        StatusTitle,

        /// <summary>
        /// The sentence beside it.
        /// </summary>
        StatusText
    }

    /// <summary>
    /// Builds every piece of text of the issue report dialog from the state of the report.
    /// </summary>
    /// <remarks>
    /// Expects the bindings, in order: the <see cref="IssueReportKind"/>, the
    /// <see cref="IssueReportState"/>, the <see cref="IssueReportStep"/> and, optionally, whether
    /// the request is a <em>save</em> to a file rather than an upload.
    /// </remarks>
    public sealed class IssueReportTextConverter : BaseMultiValueConverter
    {
        /// <summary>
        /// Which text this instance produces.
        /// </summary>
        public IssueReportTextRole Role { get; set; }

        public override object Convert(object[] values, Type targetType, object parameter,
                                       CultureInfo culture)
        {
            // Without at least three values, or before the kind has been bound to an
            // IssueReportKind, every role yields an empty string rather than text built from
            // defaults.
            if (values.Length < 3 || !(values[0] is IssueReportKind))
                return string.Empty;

            // A state or step that is unset or of another type falls back to the enum default, so
            // the text still resolves while bindings settle.
            IssueReportState state = values[1] as IssueReportState? ?? default(IssueReportState);
            IssueReportStep step = values[2] as IssueReportStep? ?? default(IssueReportStep);
            // The fourth binding is optional; if it is absent or not a bool, the request counts as
            // an upload.
            bool savingToFile = values.Length > 3 && values[3] is bool && (bool) values[3];

            // Only the title and the progress sentence depend on whether the request saves or
            // uploads; the intro, working title and button text are the same for both.
            switch (Role)
            {
                case IssueReportTextRole.DialogTitle:
                    return savingToFile ? SharedStrings.IssueReportSaveDialogTitle
                                        : SharedStrings.SendDiagnosticLogsDialogTitle;

                case IssueReportTextRole.Intro:
                    return SharedStrings.SendDiagnosticLogsIntro;

                case IssueReportTextRole.WorkingTitle:
                    return SharedStrings.SendDiagnosticLogsWorkingTitle;

                case IssueReportTextRole.SendButton:
                    return SharedStrings.SendDiagnosticLogsSendButton;

                case IssueReportTextRole.ProgressStep:
                    return ProgressStep(step, savingToFile);

                case IssueReportTextRole.StatusTitle:
                    return StatusTitle(state);

                case IssueReportTextRole.StatusText:
                    return StatusText(state);

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The step the collector is on, or whether the client is saving or uploading instead.
        /// </summary>
        private static string ProgressStep(IssueReportStep step, bool savingToFile)
        {
            // Only the two collecting steps have their own sentence; every other step value,
            // including any added later, falls into the save-or-upload text.
            switch (step)
            {
                case IssueReportStep.CollectingLogs:
                    return SharedStrings.IssueReportCollectingLogs;

                case IssueReportStep.CollectingDeviceInfo:
                    return SharedStrings.IssueReportCollectingDeviceInfo;

                default:
                    // Any later step is either saving to a file or uploading, depending on the request.
                    return savingToFile ? SharedStrings.IssueReportSavingToFile
                                        : SharedStrings.IssueReportUploading;
            }
        }

        private static string StatusTitle(IssueReportState state)
        {
            // States without a result, such as idle or working ones, give an empty headline, so
            // the status area shows nothing until a result arrives.
            switch (state)
            {
                case IssueReportState.Sent:
                    return SharedStrings.SendDiagnosticLogsSentTitle;

                case IssueReportState.SendFailed:
                    return SharedStrings.SendDiagnosticLogsSendFailedTitle;

                case IssueReportState.Saved:
                    return SharedStrings.IssueReportLogsSavedTitle;

                case IssueReportState.SaveFailed:
                    return SharedStrings.IssueReportSaveFailedTitle;

                case IssueReportState.Throttled:
                    return SharedStrings.IssueReportThrottledTitle;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// This must list the same states as StatusTitle, or a result would show a headline with no
        /// sentence beside it.
        /// </summary>
        private static string StatusText(IssueReportState state)
        {
            switch (state)
            {
                case IssueReportState.Sent:
                    return SharedStrings.SendDiagnosticLogsSentText;

                case IssueReportState.SendFailed:
                    return SharedStrings.SendDiagnosticLogsSendFailedText;

                case IssueReportState.Saved:
                    return SharedStrings.IssueReportLogsSavedText;

                case IssueReportState.SaveFailed:
                    return SharedStrings.IssueReportSaveFailedText;

                case IssueReportState.Throttled:
                    return SharedStrings.IssueReportThrottledText;

                default:
                    return string.Empty;
            }
        }
    }
}
