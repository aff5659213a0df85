/*
 * Registers a Firebase messaging token with a backend service by wrapping it in a payload and
 * saving it as device information.
 */
using Firebase.Cloud.Messaging.Components.GcmDriver;

using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace SynchronizerApp.DriveNotifications.Firebase
{
    public class FirebaseTokenSender : IGCMTokenSender
    {
        private readonly IApplications brivoVia;

        public FirebaseTokenSender(IApplications brivoVia)
        {
            this.brivoVia = brivoVia;
        }

        /// <summary>
        /// A null or empty token throws synchronously rather than returning a faulted task;
        /// otherwise the save task is returned unawaited, so its failures surface where it is
        /// awaited.
        /// </summary>
        public Task Send(string token, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(token))
            {
                throw new ArgumentException("token is null or empty");
            }

            var payload = new FirebaseTokenPayload
            {
                FirebaseToken = token,
            };

            return brivoVia.SaveDeviceInfo(payload, cancellationToken);
        }
    }
}
