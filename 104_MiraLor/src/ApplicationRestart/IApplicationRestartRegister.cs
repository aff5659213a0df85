namespace MiraLor.ApplicationRestart
{
    /// <summary>
    /// Provides methods to register an application for automatic restart by Windows.
    /// </summary>
    public interface IApplicationRestartRegister
    {
        /// <summary>
        /// Registers this application to be automatically restarted by Windows if possible.
        /// </summary>
        /// <param name="options">Specifies if the application should not be restarted in specific cases</param>
        void Register(RestartOptions options = RestartOptions.None);

        /// <summary>
        /// Registers this application to be automatically restarted by Windows if possible.
        /// </summary>
        /// <param name="commandLineArguments">Command line arguments that will be passed to the executable on relaunch.</param>
        /// <param name="options">Specifies if the application should not be restarted in specific cases</param>
        void Register(string commandLineArguments, RestartOptions options = RestartOptions.None);

        /// <summary>
        /// Cancels any previous Register() call.
        /// Indicates that the application doesn't need to be restarted anymore.
        /// </summary>
        void Unregister();

        /// <summary>
        /// Command line arguments that these application was registered with.
        /// </summary>
        /// <returns>The command line arguments passed when the application was launched.</returns>
        string GetRestartParameters();
    }
}
