using System;
using System.Collections.Generic;
using Firebase.Cloud.Messaging.Components.GcmDriver;
using Google.Protobuf;

namespace Firebase.Cloud.Messaging.Engine
{
    /// <summary>
    /// What <see cref="IGCMStore.Load"/> found. Success only when a registration was read; the
    /// registration's values are read through it.
    /// </summary>
    public class LoadResult
    {
        public bool Success { get; set; }

        public bool StoreDoesNotExist { get; set; }

        public RegistrationInfo Registration { get; set; }

        public ulong AndroidId => Registration.AndroidId;

        public ulong SecurityToken => Registration.SecurityToken;

        public string AuthorizedEntity => Registration.AuthorizedEntity;

        public byte[] PrivateKey => Registration.PrivateKey;

        public byte[] AuthenticationSecret => Registration.AuthenticationSecret;

        public DateTime LastValidatedUtc => Registration.LastValidatedUtc;

        public List<string> IncomingMessages { get; } = new List<string>();

        public Dictionary<string, IMessage> OutgoingMessages { get; } = new Dictionary<string, IMessage>();

        public DateTime LastCheckinTime { get; set; }

        public HashSet<string> LastCheckinAccounts { get; } = new HashSet<string>();

        public Dictionary<string, string> GServicesSettings { get; } = new Dictionary<string, string>();

        public string GServicesDigest { get; set; }

        public DateTime LastTokenFetchTime { get; set; }

        public Dictionary<string, int> HeartbeatIntervals { get; } = new Dictionary<string, int>();
    }
}
