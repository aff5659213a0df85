using System.Threading;
using System.Threading.Tasks;

namespace Firebase.Cloud.Messaging.Register
{
    /// <summary>
    /// Registers this device for push messages and tells the sender where to push them.
    /// </summary>
    public interface IRegister
    {
        Task<Registration> RegisterAndSend(CancellationToken cancellationToken);
    }
}
