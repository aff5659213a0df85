namespace MiraLor.TagManager.Providers.HelpCenter;

/// <summary>
/// Whether the remote configuration lets the user send diagnostic logs from the help menu.
/// </summary>
public interface ISendDiagnosticLogsConfigProvider : IChangeable
{
    bool IsSendDiagnosticLogsEnabled();
}
