/*
 * Combines a GCM registration and an FCM subscription into one Registration, with the GCM token
 * passed into the FCM step.
 */
using Firebase.Cloud.Messaging;
using Firebase.Cloud.Messaging.Engine;
using Firebase.Cloud.Messaging.Fcm;
using Firebase.Cloud.Messaging.Gcm;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Firebase.Cloud.Messaging.Utils;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;

namespace Firebase.Cloud.Messaging.Register
{
    /// <summary>
    /// FCM Register class definition
    /// </summary>
    public class FCMRegister
    {
        // full registration is done in two steps: first, register to GCM and get GCM token
        // second, register to FCM
        public async Task<Registration> Register(string authorizedEntity, CancellationToken cancellationToken)
        {
            // REQUEST
            GServicesSettings gServicesSettings = new GServicesSettings();
            string checkinUrl = gServicesSettings.GetCheckinUrl();
            string registrationUrl = gServicesSettings.GetRegistrationUrl();
            // A fresh Guid gives every call its own app id, so repeated calls never reuse an
            // earlier registration.
            string appId = "wp:receiver.push.com#" + Guid.NewGuid().ToString();

            GcmRegister gcmRegister = new GcmRegister(checkinUrl, registrationUrl);
            // This step must finish before FCM starts because FCM needs its Token; if either step
            // throws, nothing is returned.
            GcmRegistration gcmRegistration = await gcmRegister.Register(appId, cancellationToken);

            FcmRegister fcmRegister = new FcmRegister();
            FcmRegistration fcmRegistration = await fcmRegister.Register(authorizedEntity, gcmRegistration.Token, cancellationToken);

            // AndroidId and SecurityToken come from GCM, while the token and key material come
            // from FCM.
            return new Registration(appId, gcmRegistration.AndroidId, gcmRegistration.SecurityToken, fcmRegistration.Token, fcmRegistration.PrivateKey, fcmRegistration.AuthenticationSecret);
        }

    }
}
