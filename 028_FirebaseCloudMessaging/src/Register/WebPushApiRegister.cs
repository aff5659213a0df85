using System.Threading;
using System.Threading.Tasks;

namespace Firebase.Cloud.Messaging.Register
{
    /// <summary>
    /// Subscribes this device to web push for the application server key.
    /// </summary>
    public class WebPushApiRegister
    {
        private readonly string applicationServerKey;

        public WebPushApiRegister(string applicationServerKey)
        {
            this.applicationServerKey = applicationServerKey;
        }

        public Task<Registration> Register(CancellationToken cancellationToken)
        {
            return new FCMRegister().Register(applicationServerKey, cancellationToken);
        }
    }
}
