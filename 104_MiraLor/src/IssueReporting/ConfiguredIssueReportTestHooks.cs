using QuareFen.Presentation.IssueReporting;

namespace MiraLor.IssueReporting
{
    /// <summary>
    /// Offers the issue-report test hooks only when the host's <c>AppConfiguration.ShowTestButtons</c> flag is set.
    /// </summary>
    public sealed class ConfiguredIssueReportTestHooks : IIssueReportTestHooks
    {
        /// <summary>
        /// Read on every access, so a change to the configuration flag takes effect without
        /// recreating this object.
        /// </summary>
        public bool AreOffered => AppConfiguration.ShowTestButtons;
        /// <summary>
        /// The switches below are plain settable state with no validation; they default to false.
        /// </summary>
        public bool SlowSending { get; set; }
        public bool FailSending { get; set; }
        public bool IgnoreSendLimit { get; set; }
    }
}
