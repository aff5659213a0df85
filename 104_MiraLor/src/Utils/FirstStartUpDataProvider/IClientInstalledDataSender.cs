using System.Threading.Tasks;

namespace MiraLor.Utils.FirstStartUpDataProvider
{
    /// <summary>
    /// Component that sends install time.
    /// </summary>
    public interface IClientInstalledDataSender
    {
        /// <summary>
        /// Request to send data if it's not already sent or in the process of sending.
        /// </summary>
        /// <returns>Awaitable task.</returns>
        Task RequestSend();
    }
}
