namespace QuareFen.Core
{
    /// <summary>
    /// Starts a helper service process (the collaboration proxy, the auto-updater) beside the program.
    /// </summary>
    public interface IServiceLauncher
    {
        /// <summary>Starts the service unless a process of that name already runs.</summary>
        void RequestLaunch();

        /// <summary>Starts a new instance of the service.</summary>
        void Launch();

        /// <summary>The id of the running service process, or -1 when none runs.</summary>
        int GetRunningServiceProccessId();
    }
}
