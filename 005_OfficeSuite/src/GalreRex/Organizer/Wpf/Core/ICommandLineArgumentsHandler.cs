namespace GalreRex.Organizer.Wpf.Core
{
    using GalreRex.Organizer.Core;

    /// <summary>
    /// Handles command line arguments.
    /// </summary>
    public interface ICommandLineArgumentsHandler
    {
        /// <summary>
        /// Handles arguments.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>
        /// <c>true</c> if any commands were executed; otherwise, <c>false</c>.
        /// </returns>
        bool HandleArguments(IAccount account, string[] arguments);
    }
}
