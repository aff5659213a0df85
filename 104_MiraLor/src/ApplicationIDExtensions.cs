namespace MiraLor;

public static class ApplicationIDExtensions
{
    /// <summary>
    /// The module's name in the links and reports of the suite's programs (e.g. "activate-module?module=Sheets"):
    /// the application's name.
    /// </summary>
    public static string ToModuleName(this ApplicationID applicationId) => applicationId.ToString();
}
