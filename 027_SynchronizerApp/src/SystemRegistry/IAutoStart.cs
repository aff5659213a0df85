/*
 * Asynchronously registers, checks and removes the app's automatic start registration.
 */
using System.Threading.Tasks;

namespace SynchronizerApp.SystemRegistry
{
    public interface IAutoStart
    {
        Task RegisterAppToAutoStart();

        Task<bool> IsAppRegisteredToAutoStart();

        Task UnregisterAppFromAutoStart();
    }
}
