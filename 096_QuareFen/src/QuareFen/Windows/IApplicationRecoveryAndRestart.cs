namespace QuareFen.Windows;

public interface IApplicationRecoveryAndRestart
{
    /// <summary>
    /// When Windows restarts the application after an update, a crash, a hang or a reboot; a set flag leaves that case out.
    /// </summary>
    [Flags]
    public enum RestartFlags : uint
    {
        None = 0,
        NoCrash = 1,
        NoHang = 2,
        NoPatch = 4,
        NoReboot = 8,
    }

    /// <summary>
    /// Registers the command line that Windows restarts the application with; returns the HRESULT.
    /// </summary>
    uint RegisterApplicationRestartMode(string commandLine, RestartFlags dwFlags);
}
