using System.Threading;
using System.Threading.Tasks;

namespace Firebase.Cloud.Messaging.Components.GcmDriver
{
    /// <summary>
    /// Hands the push token of this device to the account service, which sends its messages to it.
    /// </summary>
    public interface IGCMTokenSender
    {
        Task Send(string token, CancellationToken cancellationToken);
    }
}
