using System.Threading;
using System.Threading.Tasks;
using Firebase.Cloud.Messaging.Components.GcmDriver;
using Firebase.Cloud.Messaging.Utils;

namespace Firebase.Cloud.Messaging.Register
{
    /// <summary>
    /// Subscribes to web push and hands the subscription (its endpoint and the device's public key
    /// and auth secret) to the account service, which encrypts its messages for them.
    /// </summary>
    public class WebPushSubscription : IRegister
    {
        private const string SendUrl = "https://fcm.googleapis.com/fcm/send/";

        private readonly WebPushApiRegister register;
        private readonly IWebPushInfoSender infoSender;

        public WebPushSubscription(WebPushApiRegister register, IWebPushInfoSender infoSender)
        {
            this.register = register;
            this.infoSender = infoSender;
        }

        public async Task<Registration> RegisterAndSend(CancellationToken cancellationToken)
        {
            var registration = await register.Register(cancellationToken);
            var publicKey = new Cryptographer(registration.PrivateKey, registration.AuthenticationSecret).PublicKey;
            await infoSender.Send(SendUrl + registration.Token, publicKey, registration.AuthenticationSecret, CryptEncoding.Aesgcm, cancellationToken);
            return registration;
        }
    }
}
