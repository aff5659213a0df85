using System.Threading;
using System.Threading.Tasks;
using Firebase.Cloud.Messaging;
using Firebase.Cloud.Messaging.Register;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;

namespace MiraLor.Firebase
{
    /// <summary>
    /// Registers this device with the push service for the FCM sender and hands the token to the
    /// account service, which pushes to it.
    /// </summary>
    public class FcmSubscribe : IRegister
    {
        private readonly string senderId;
        private readonly BrivoViaService brivoVia;

        public FcmSubscribe(string senderId, BrivoViaService brivoVia)
        {
            this.senderId = senderId;
            this.brivoVia = brivoVia;
        }

        public async Task<Registration> RegisterAndSend(CancellationToken cancellationToken)
        {
            var registration = await new FCMRegister().Register(senderId, cancellationToken);
            await new GCMTokenSender(brivoVia.Api).Send(registration.Token, cancellationToken);
            return registration;
        }
    }
}
