using System;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Cloud.Messaging.Fcm.Apis;
using Firebase.Cloud.Messaging.Gcm;
using Firebase.Cloud.Messaging.Utils;
using Firebase.Cloud.Messaging;
using Firebase.Cloud.Messaging.Register;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;

namespace MiraLor.Firebase
{
    /// <summary>
    /// Registers this device with the Firebase web app: the GCM check-in gives the device's token,
    /// the Firebase installation authorises the registration of that token with a new key pair, and
    /// the token that the registration gives goes to the account service.
    /// </summary>
    public class FcmRegister : IRegister
    {
        private readonly RegisterToFcmConfig config;
        private readonly BrivoViaService brivoVia;

        public FcmRegister(RegisterToFcmConfig config, BrivoViaService brivoVia)
        {
            this.config = config;
            this.brivoVia = brivoVia;
        }

        public async Task<Registration> RegisterAndSend(CancellationToken cancellationToken)
        {
            var settings = new GServicesSettings();
            string appId = "wp:receiver.push.com#" + Guid.NewGuid();
            var gcmRegistration = await new GcmRegister(settings.GetCheckinUrl(), settings.GetRegistrationUrl()).Register(appId, cancellationToken);

            var apis = new FcmApis();
            var installation = await apis.PostInstallations(config.AppId, config.ProjectId, config.ApiKey, cancellationToken);
            var keys = Cryptographer.CreateKeys();
            var fcmRegistration = await apis.PostRegistrations(config.ProjectId, config.ApiKey, keys.AuthenticationSecret,
                installation.AuthToken.Token, keys.PublicKey, gcmRegistration.Token, cancellationToken);

            await new GCMTokenSender(brivoVia.Api).Send(fcmRegistration.Token, cancellationToken);
            return new Registration(appId, gcmRegistration.AndroidId, gcmRegistration.SecurityToken, fcmRegistration.Token, keys.PrivateKey, keys.AuthenticationSecret);
        }
    }
}
