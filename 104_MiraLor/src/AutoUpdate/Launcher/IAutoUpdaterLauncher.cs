namespace MiraLor.AutoUpdate.Launcher
{
    /// <summary>
    /// Starts the suite's updater beside the program.
    /// </summary>
    public interface IAutoUpdaterLauncher
    {
        void Launch();
    }
}
