using System;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase.Cloud.Messaging.Gcm
{
    // Stand-in (inside the library, as FCMRegister's first step) for the push service's device
    // check-in and GCM registration: the push service is a server and is not rebuilt. The check-in
    // is refused, so a registration fails and the GCM client retries after its back-off, as when
    // the service cannot be reached; no push message arrives.

    /// <summary>
    /// The push service's check-in and registration addresses.
    /// </summary>
    public class GServicesSettings
    {
        public string GetCheckinUrl() => "https://android.clients.google.com/checkin";

        public string GetRegistrationUrl() => "https://android.clients.google.com/c2dm/register3";
    }

    /// <summary>
    /// What the check-in and GCM registration give: the device's id and security token and the GCM
    /// token.
    /// </summary>
    public class GcmRegistration
    {
        public GcmRegistration(ulong androidId, ulong securityToken, string token)
        {
            AndroidId = androidId;
            SecurityToken = securityToken;
            Token = token;
        }

        public ulong AndroidId { get; }

        public ulong SecurityToken { get; }

        public string Token { get; }
    }

    public class GcmRegister
    {
        private readonly string checkinUrl;

        public GcmRegister(string checkinUrl, string registrationUrl)
        {
            this.checkinUrl = checkinUrl;
        }

        public Task<GcmRegistration> Register(string appId, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            throw new InvalidOperationException($"Cannot check in at {checkinUrl}: the push service is not part of this build");
        }
    }
}
