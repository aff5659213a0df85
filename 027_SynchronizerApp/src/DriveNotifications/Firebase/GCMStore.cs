/*
 * Keeps the GCM client's registration as one row in a database table, and holds the rest of its
 * state only in memory for the life of the instance: pending incoming and outgoing message ids,
 * per-category outgoing counts, check-in time and accounts, G services settings, token fetch time
 * and heartbeat intervals. Load reads the first registration row and, when one exists, copies it
 * and the in-memory state into a LoadResult, dropping incoming ids whose seven-day expiry has
 * passed. Adding, removing or destroying a registration writes to the database and then clears
 * most of the in-memory state. Outgoing messages are capped per category, and the add and remove
 * paths keep the counters in step with the stored messages.
 */
using Firebase.Cloud.Messaging;
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.Components.GcmDriver;
using Firebase.Cloud.Messaging.Engine;
using Google.Protobuf;
using LinqToDB;
using QuareFen.Storage.SQLite;
using Synchronizer.Storage.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SynchronizerApp.DriveNotifications.Firebase
{
    public class GCMStore : IGCMStore
    {
        /// <summary>
        /// Upper bound on outgoing messages held per category; with twenty already held,
        /// AddOutgoingMessage refuses the next one.
        /// </summary>
        private const int MessagesPerAppLimit = 20;
        /// <summary>
        /// Lifetime given to each incoming message id; ids older than this are dropped on the next
        /// Load instead of being reported.
        /// </summary>
        private static readonly TimeSpan IncomingMessageTTL = TimeSpan.FromDays(7);

        private readonly IDbContextFactory<GcmDbContext> dbContextFactory;
        private readonly IFirebaseLog logger;

        /// <summary>
        /// Maps each incoming persistent id to its expiry time in UTC, as computed by
        /// MakeIncomingData.
        /// </summary>
        private readonly SortedDictionary<string, DateTime> incomingMessages;
        /// <summary>
        /// Maps each outgoing persistent id to its message; each entry stored by AddOutgoingMessage
        /// is also counted in appMessageCounts under its category.
        /// </summary>
        private readonly SortedDictionary<string, IMessage> outgoingMessages;
        private readonly HashSet<string> accounts;
        /// <summary>
        /// Number of outgoing messages currently held per category; AddOutgoingMessage raises it,
        /// and RemoveOutgoingMessagesContinuation lowers it and requires it never to fall below
        /// zero.
        /// </summary>
        private readonly SortedDictionary<string, int> appMessageCounts;
        private readonly SortedDictionary<string, string> settings;

        private string settingsDigest;
        /// <summary>
        /// Stays null until SetLastTokenFetchTime is called; Load reports null as
        /// default(DateTime).
        /// </summary>
        private DateTime? lastTokenFetchTime;
        private Dictionary<string, int> heartbeatIntervals;
        private DateTime? lastCheckinTime;

        public GCMStore(IDbContextFactory<GcmDbContext> dbContextFactory, IFirebaseLog logger)
        {
            incomingMessages = new SortedDictionary<string, DateTime>();
            outgoingMessages = new SortedDictionary<string, IMessage>();
            appMessageCounts = new SortedDictionary<string, int>();
            settings = new SortedDictionary<string, string>();
            heartbeatIntervals = new Dictionary<string, int>();

            accounts = new HashSet<string>();
            // Starts empty so that Load reports an empty digest, not null, before any settings are
            // set.
            settingsDigest = string.Empty;

            this.dbContextFactory = dbContextFactory;
            this.logger = logger;
        }

        public LoadResult Load()
        {
            try
            {
                using var db = dbContextFactory.Create();
                // Only the first registration row is read, since AddRegistration requires the
                // table to hold exactly one row.
                var registration = db.Registration.FirstOrDefault();
                // A missing row is reported through StoreDoesNotExist rather than as a failure.
                if (registration != null)
                {
                    var result = new LoadResult();
                    LoadRegistration(registration, result);
                    // Besides filling the result, this step removes expired ids from
                    // incomingMessages, so loading changes the in-memory state.
                    LoadIncomingMessages(result);
                    LoadOutgoingMessages(result);
                    LoadLastCheckinInfo(result);
                    LoadGServicesSettings(result);
                    LoadLastTokenFetchTime(result);
                    LoadHeartbeatIntervals(result);
                    // Success is set only after every step has finished; an exception in any of
                    // them jumps to the catch.
                    result.Success = true;
                    logger.Info("Succeeded in loading GCM registration, " +
                        $"{result.IncomingMessages.Count} unacknowledged incoming messages " +
                        $"{result.OutgoingMessages.Count} unacknowledged outgoing messages");
                    return result;
                }
                else
                {
                    logger.Info("Database does not exist");
                    return new LoadResult() { StoreDoesNotExist = true };
                }

            }
            catch (Exception ex)
            {
                // Any exception, whether from the database or from Base64 decoding in
                // ToRegistrationInfo, yields a fresh LoadResult for which this code sets neither
                // Success nor StoreDoesNotExist.
                logger.Warn($"Failed in loading GCM registration {ex}");
                return new LoadResult();
            }
        }

        public void Destroy()
        {
            using var db = dbContextFactory.Create();
            // LinqToDB's Delete on the whole table removes every registration row, not only the
            // row for one app.
            db.Registration.Delete();

            ClearRuntimeCachedData();
        }

        public void AddRegistration(RegistrationInfo info)
        {
            using var db = dbContextFactory.Create();
            var registration = ToDbRegistration(info);
            db.InsertOrReplace(registration);
            // The table must hold exactly one registration after the write; if a row with a
            // different key already existed, the count would be two and this check would fail.
            Check.IsTrue(db.Registration.Count() == 1);

            ClearRuntimeCachedData();
        }

        public void RemoveRegistration(string appId)
        {
            using var db = dbContextFactory.Create();
            var registration = db.Registration.FirstOrDefault(x => x.AppId == appId);
            if (registration != null)
            {
                db.Delete(registration);
            }

            // The in-memory state is cleared even when no row matched appId.
            ClearRuntimeCachedData();
        }

        public void AddIncomingMessage(string persistentId, UpdateCallback callback)
        {
            logger.Info("Saving incoming message with id " + persistentId);
            // Saving an id that is already present resets its expiry to seven days from now.
            incomingMessages[persistentId] = MakeIncomingData(persistentId);
        }

        public void RemoveIncomingMessages(List<string> persistentIds, UpdateCallback callback)
        {
            foreach (string persistentId in persistentIds)
            {
                logger.Info("Removing incoming message with id " + persistentId);
                // Ids that are not present are logged and otherwise ignored.
                incomingMessages.Remove(persistentId);
            }
        }

        public bool AddOutgoingMessage(string persistentId, MCSMessage message, UpdateCallback callback)
        {
            // Only data message stanzas are accepted, because the category used for the
            // per-category limit is read from that type.
            Check.Equal(message.Tag, MCSProtoTag.DataMessageStanzaTag);
            string category = ((McsProto.DataMessageStanza)message.Protobuf).Category;
            Check.IsTrue(!string.IsNullOrEmpty(category));
            if (!appMessageCounts.ContainsKey(category))
            {
                appMessageCounts[category] = 0;
            }
            // Example: with "x" at 20, a new "x" message returns false and leaves both the counter
            // and outgoingMessages unchanged; at 19 it is stored and the counter becomes 20.
            if (appMessageCounts[category] >= MessagesPerAppLimit)
            {
                return false;
            }
            appMessageCounts[category]++;

            logger.Info("Saving outgoing message with id " + persistentId);
            outgoingMessages[persistentId] = message.CloneProtobuf();
            return true;
        }

        public void OverwriteOutgoingMessage(string persistentId, MCSMessage message, UpdateCallback callback)
        {
            Check.Equal(message.Tag, MCSProtoTag.DataMessageStanzaTag);
            string category = ((McsProto.DataMessageStanza)message.Protobuf).Category;
            Check.IsTrue(!string.IsNullOrEmpty(category));
            Check.IsTrue(appMessageCounts.ContainsKey(category));
            // The category counter must already exist here because this reuses the add path, which
            // applies the per-category limit and increments the counter, so the message already
            // stored under this id is removed first, releasing its count; the return value of that
            // call is not checked.
            RemoveOutgoingMessage(persistentId, callback);
            AddOutgoingMessage(persistentId, message, callback);
        }

        public void RemoveOutgoingMessage(string persistentId, UpdateCallback callback)
        {
            RemoveOutgoingMessages(new List<string> { persistentId }, callback);
        }

        public void RemoveOutgoingMessages(List<string> persistentIds, UpdateCallback callback)
        {
            // Removals are tallied per category first and then applied together in
            // RemoveOutgoingMessagesContinuation. Example: removing ids a, b and c, where a and b
            // are category "x" and c is absent, gives {x: 2}, so a counter of 5 drops to 3.
            SortedDictionary<string, int> removedMessageCounts = new SortedDictionary<string, int>();
            foreach (string persistentId in persistentIds)
            {
                IMessage message;
                // Only ids that are present and hold a DataMessageStanza add to the tally; every
                // listed id is still logged and removed.
                if (outgoingMessages.TryGetValue(persistentId, out message) && message is McsProto.DataMessageStanza dm)
                {
                    Check.IsTrue(!string.IsNullOrEmpty(dm.Category));
                    if (removedMessageCounts.ContainsKey(dm.Category))
                    {
                        removedMessageCounts[dm.Category] += 1;
                    }
                    else
                    {
                        removedMessageCounts[dm.Category] = 1;
                    }
                }
                logger.Info("Removing outgoing message with id " + persistentId);
                outgoingMessages.Remove(persistentId);
            }
            RemoveOutgoingMessagesContinuation(removedMessageCounts);
        }

        public void SetLastCheckinInfo(DateTime time, HashSet<string> accounts, UpdateCallback callback)
        {
            lastCheckinTime = time;
            // The stored account set is replaced by the caller's set, not merged with it.
            this.accounts.Clear();
            this.accounts.UnionWith(accounts);
        }

        public void SetGServicesSettings(SortedDictionary<string, string> settings, string settingsDigest, UpdateCallback callback)
        {
            // The earlier settings are discarded, so keys missing from the new dictionary
            // disappear.
            this.settings.Clear();
            foreach (KeyValuePair<string, string> setting in settings)
            {
                this.settings[setting.Key] = setting.Value;
            }
            this.settingsDigest = settingsDigest;
        }

        public void SetLastTokenFetchTime(DateTime time, UpdateCallback callback)
        {
            logger.Info("Setting last token fetching time.");
            lastTokenFetchTime = time;
        }

        private void RemoveOutgoingMessagesContinuation(SortedDictionary<string, int> removedMessageCounts)
        {
            foreach (var pair in removedMessageCounts)
            {
                // Every tallied category must already have a counter, and subtracting must not
                // take it below zero.
                Check.IsTrue(appMessageCounts.ContainsKey(pair.Key));
                appMessageCounts[pair.Key] -= pair.Value;
                Check.GreaterOrEqual((long)appMessageCounts[pair.Key], 0L);
            }
            
        }

        private void LoadRegistration(DbRegistration registration, LoadResult result)
        {
            logger.Info("Found registration with app id " + registration.AppId);
            var info = ToRegistrationInfo(registration);
            result.Registration = info;
        }

        private void LoadIncomingMessages(LoadResult result)
        {
            // Expired ids are collected here and removed after the loop, because removing entries
            // from a SortedDictionary while enumerating it throws InvalidOperationException.
            List<string> ackedMessages = new List<string>();
            foreach (var pair in incomingMessages)
            {
                logger.Info($"Found incoming message with id {pair}");
                // Example: an id saved at 10:00 on day 1 expires at 10:00 on day 8; a Load before
                // then reports it, and a later Load removes it.
                if (DateTime.UtcNow < pair.Value)
                {
                    result.IncomingMessages.Add(pair.Key);
                }
                else
                {
                    ackedMessages.Add(pair.Key);
                }
            }
            if (ackedMessages.Count > 0)
            {
                logger.Info($"Removing {ackedMessages.Count} expired incoming messages.");
                RemoveIncomingMessages(ackedMessages, _ => { });
            }
        }

        private void LoadOutgoingMessages(LoadResult result)
        {
            foreach (var pair in outgoingMessages)
            {
                logger.Info($"Found outgoing message with id {pair.Key} of type {Utils.GetMCSProtoTag(pair.Value)}");
                // Outgoing messages are reported with no expiry check, unlike incoming ones.
                result.OutgoingMessages[pair.Key] = pair.Value;
            }
        }

        private void LoadLastCheckinInfo(LoadResult result)
        {
            // A null time is reported as default(DateTime).
            result.LastCheckinTime = lastCheckinTime != null ? lastCheckinTime.GetValueOrDefault() : default;
            // With no stored accounts, LastCheckinAccounts is left as the result provides it.
            if (!accounts.Any())
            {
                logger.Info("No accounts where stored during last run.");
                return;
            }
            foreach (string account in accounts)
            {
                result.LastCheckinAccounts.Add(account);
            }
        }

        private void LoadGServicesSettings(LoadResult result)
        {
            foreach (var pair in settings)
            {
                logger.Info("Found G Service setting with key: " + pair.Key + ", and value: " + pair.Value);
                result.GServicesSettings.Add(pair.Key, pair.Value);
            }
            // The digest is copied even when there are no settings, so it may be empty.
            result.GServicesDigest = settingsDigest;
        }

        private void LoadLastTokenFetchTime(LoadResult result)
        {
            result.LastTokenFetchTime = lastTokenFetchTime != null ? lastTokenFetchTime.GetValueOrDefault() : default;
        }

        private void LoadHeartbeatIntervals(LoadResult result)
        {
            foreach (var heartbeatInterval in heartbeatIntervals)
            {
                logger.Info($"Found heartbeat interval with scope: {heartbeatInterval.Key} interval: {heartbeatInterval.Value} ms.");
                result.HeartbeatIntervals.Add(heartbeatInterval.Key, heartbeatInterval.Value);
            }
        }

        private DateTime MakeIncomingData(string persistentId)
        {
            // The expiry depends only on the current UTC time plus the seven-day TTL.
            return DateTime.UtcNow + IncomingMessageTTL;
        }

        private void AddHeartbeatInterval(string scope, int intervalMs, UpdateCallback callback)
        {
            logger.Info($"Saving a heartbeat interval: scope: {scope} interval: {intervalMs} ms.");
            // An interval already stored for the scope is overwritten.
            heartbeatIntervals[scope] = intervalMs;
        }

        private void RemoveHeartbeatInterval(string scope, UpdateCallback callback)
        {
            // Removing a scope that is not stored has no effect.
            heartbeatIntervals.Remove(scope);
        }

        private DbRegistration ToDbRegistration(RegistrationInfo info)
        {
            // The unsigned ids are cast to long for storage; values above long.MaxValue become
            // negative and are restored bit for bit by the casts back in ToRegistrationInfo. The
            // byte arrays are stored as Base64 text, and Convert.ToBase64String throws on null
            // arrays.
            return new DbRegistration
            {
                AppId = info.AppId,
                AndroidId = (long)info.AndroidId,
                SecurityToken = (long)info.SecurityToken,
                AuthorizedEntity = info.AuthorizedEntity,
                AuthenticationSecret = Convert.ToBase64String(info.AuthenticationSecret),
                PrivateKey = Convert.ToBase64String(info.PrivateKey),
                LastValidatedUtc = info.LastValidatedUtc,
            };
        }

        private RegistrationInfo ToRegistrationInfo(DbRegistration dbRegistration)
        {
            // Convert.FromBase64String throws FormatException on malformed text, which Load turns
            // into an unsuccessful result.
            var privateKey = Convert.FromBase64String(dbRegistration.PrivateKey);
            var authenticationSecret = Convert.FromBase64String(dbRegistration.AuthenticationSecret);
            // SpecifyKind marks the stored time as UTC without shifting its value.
            return new RegistrationInfo(
                appId: dbRegistration.AppId,
                androidId: (UInt64)dbRegistration.AndroidId,
                securityToken: (UInt64)dbRegistration.SecurityToken,
                authorizedEntity: dbRegistration.AuthorizedEntity,
                privateKey: privateKey,
                authenticationSecret: authenticationSecret,
                lastValidatedUtc: DateTime.SpecifyKind(dbRegistration.LastValidatedUtc, DateTimeKind.Utc));
        }

        private void ClearRuntimeCachedData()
        {
            // Only this in-memory state is cleared; accounts and lastCheckinTime are kept, so a
            // Load after a new registration still reports the previous check-in.
            incomingMessages.Clear();
            outgoingMessages.Clear();
            appMessageCounts.Clear();
            settings.Clear();
            heartbeatIntervals.Clear();
            settingsDigest = string.Empty;
            lastTokenFetchTime = null;
        }
    }
}
