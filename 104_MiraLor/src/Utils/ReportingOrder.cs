namespace MiraLor.Utils
{
    /// <summary>
    /// Where a registered file stands among the files of a crash report (ErrorReporting.RegisterFile);
    /// lower orders come first. Log is the order the suite's log files take.
    /// </summary>
    public enum ReportingOrder : uint
    {
        Log = 3,
    }
}
