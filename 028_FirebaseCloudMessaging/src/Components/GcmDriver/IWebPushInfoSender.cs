using System.Threading;
using System.Threading.Tasks;

namespace Firebase.Cloud.Messaging.Components.GcmDriver
{
    /// <summary>
    /// Hands a web push subscription of this device to the account service, which pushes to it.
    /// </summary>
    public interface IWebPushInfoSender
    {
        Task Send(string uri, byte[] publicKey, byte[] authSecret, CryptEncoding cryptEncoding, CancellationToken ct);
    }
}
