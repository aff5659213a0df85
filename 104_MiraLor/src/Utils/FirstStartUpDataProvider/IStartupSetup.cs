using System.Threading.Tasks;

namespace MiraLor.Utils.FirstStartUpDataProvider
{
    /// <summary>
    /// A class responsible with running some actions on startup.
    /// </summary>
    public interface IStartupSetup
    {
        /// <summary>
        /// Run first startup action that should not prevent the app from starting.
        /// If an unrecoverable error occurs, the user should be notified and the app be closed.
        /// </summary>
        /// <returns>Awaitable task.</returns>
        Task Setup();
    }
}
