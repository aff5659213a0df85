using System;
using System.Collections.Generic;
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.Components.GcmDriver;

namespace Firebase.Cloud.Messaging.Engine
{
    /// <summary>
    /// Told whether a change of the store was kept.
    /// </summary>
    public delegate void UpdateCallback(bool success);

    /// <summary>
    /// What the push-messaging client keeps between runs: its registration, the messages not yet
    /// acknowledged either way, and its settings.
    /// </summary>
    public interface IGCMStore
    {
        LoadResult Load();

        void Destroy();

        void AddRegistration(RegistrationInfo info);

        void RemoveRegistration(string appId);

        void AddIncomingMessage(string persistentId, UpdateCallback callback);

        void RemoveIncomingMessages(List<string> persistentIds, UpdateCallback callback);

        /// <summary>
        /// False when the message's category already holds as many outgoing messages as it may.
        /// </summary>
        bool AddOutgoingMessage(string persistentId, MCSMessage message, UpdateCallback callback);

        void OverwriteOutgoingMessage(string persistentId, MCSMessage message, UpdateCallback callback);

        void RemoveOutgoingMessage(string persistentId, UpdateCallback callback);

        void RemoveOutgoingMessages(List<string> persistentIds, UpdateCallback callback);

        void SetLastCheckinInfo(DateTime time, HashSet<string> accounts, UpdateCallback callback);

        void SetGServicesSettings(SortedDictionary<string, string> settings, string settingsDigest, UpdateCallback callback);

        void SetLastTokenFetchTime(DateTime time, UpdateCallback callback);
    }
}
