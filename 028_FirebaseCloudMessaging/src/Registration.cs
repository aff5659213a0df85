/*
 * Holds the values produced by a completed registration as read-only properties.
 */
using Firebase.Cloud.Messaging;
using Firebase.Cloud.Messaging.Engine;
using Firebase.Cloud.Messaging.Fcm;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Firebase.Cloud.Messaging.Utils;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace Firebase.Cloud.Messaging
{
    /// <summary>
    /// Registration class definition
    /// </summary>
    public class Registration
    {
        /// <summary>
        /// Arguments are stored without null or range checks, and the arrays are kept by reference,
        /// so later changes made by the caller show through PrivateKey and AuthenticationSecret.
        /// </summary>
        public Registration(String appId, UInt64 androidId, UInt64 securityToken, string token, byte[] privateKey, byte[] authenticationSecret)
        {
            AppId = appId;
            AndroidId = androidId;
            SecurityToken = securityToken;
            Token = token;
            PrivateKey = privateKey;
            AuthenticationSecret = authenticationSecret;
        }

        public string AppId { get; }

        public UInt64 AndroidId { get; }

        public UInt64 SecurityToken { get; }

        public string Token { get; }

        public byte[] PrivateKey { get; }

        public byte[] AuthenticationSecret { get; }

    }
}
