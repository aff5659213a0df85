namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Represents the state of the Application.
    /// </summary>
    public interface IApplicationState
    {
        /// <summary>
        /// Indicates whether the shutdown has started.
        /// </summary>
        bool HasShutdownStarted { get; }
    }
}
