namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Implements a service for account configuration.
    /// </summary>
    public interface IAccountConfigurator
    {
        /// <summary>
        /// Configures a new account
        /// </summary>
        /// <param name="config">The configuration paramters.</param>
        /// <returns>Whether the configuration was successful.</returns>
        bool Configure(IAccountConfiguration config);
    }
}
