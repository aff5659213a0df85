/*
 * Runs the client side of the MCS messaging protocol over an IConnection and keeps a store
 * (IGCMStore) in step with it. Outgoing packets wait in toSend, move to toResend once written with
 * a persistent id, and leave both queues and the store when the server acknowledges them by stream
 * id or by selective ack. Incoming persistent ids are recorded per incoming stream id,
 * acknowledged by piggybacking streamIdIn on the next outgoing packet, and deleted from the store
 * once the server confirms that outgoing stream id. Callers construct it, call Initialize with the
 * loaded state, then Login; the connection then calls ResetStateAndBuildLoginRequest and raises
 * MessageReceived.
 */
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.EventArguments;
using Firebase.Cloud.Messaging.Monitoring;
using Google.Protobuf;
using McsProto;
using System;
using System.Collections.Generic;
using System.Linq;
using static McsProto.LoginRequest.Types;

namespace Firebase.Cloud.Messaging.Engine
{
    /// <summary>
    /// Holds all protocol state in plain fields with no locking; callbacks that continue work are
    /// posted through the shared SequencedTaskRunner instead of being run inline.
    /// </summary>
    public class MCSClient : IDisposable
    {
        /// <summary>
        /// Setting name that carries the client heartbeat interval in the login request; it is
        /// added only when the heartbeat manager reports that it has one.
        /// </summary>
        private const string HeartbeatIntervalSettingName = "hbping";
        /// <summary>
        /// Returned by GetMinHeartbeatIntervalMs when no custom intervals were loaded; this value
        /// is then handed to the heartbeat manager.
        /// </summary>
        private const int NoCustomHeartbeat = 0;
        private const string LoginSettingDefaultName = "new_vc";
        /// <summary>
        /// Data stanzas with this category are handled by HandleMCSDataMesssage and are not passed
        /// to messageReceivedCallback.
        /// </summary>
        private const string MCSCategory = "com.google.android.gsf.gtalkservice";
        /// <summary>
        /// AppData key whose presence in an incoming stanza of the category above triggers an idle
        /// reply.
        /// </summary>
        private const string IdleNotification = "IdleNotification";
        private const string GCMFromField = "gcm@android.com";

        /// <summary>
        /// A stream ack is sent each time the count of unacked incoming ids is a nonzero multiple
        /// of this value, for example at 10 and at 20.
        /// </summary>
        private const int UnackedMessageBeforeStreamAck = 10;
        /// <summary>
        /// SendMessage rejects a message with QUEUE_SIZE_LIMIT_REACHED once toSend holds more than
        /// this many packets.
        /// </summary>
        private const int MaxSendQueueSize = 10 * 1024; // 10k

        /// <summary>
        /// SendMessage compares MCSMessage.Size against this limit and rejects larger messages with
        /// MESSAGE_TOO_LARGE.
        /// </summary>
        private const int MaxMessageBytes = 4 * 1024; // 4k

        private readonly IFirebaseLog log;
        private readonly GCMStatsRecorder recorder;
        private readonly IGCMStore gcmStore;

        private readonly SequencedTaskRunner taskRunner;
        private readonly HeartbeatManager heartbeatManager;
        private readonly IConnection connection;

        /// <summary>
        /// Heartbeat intervals restored from the store, keyed by name; only their minimum is used.
        /// </summary>
        private readonly SortedDictionary<string, int> customHeartbeatIntervals;
        /// <summary>
        /// Incoming persistent ids whose receipt the server has not confirmed. They are reported in
        /// the next login request and then cleared.
        /// </summary>
        private readonly List<string> restoredUnackedsServerIds;
        private readonly HashSet<string> persistentIds;
        /// <summary>
        /// Maps an outgoing stream id to the incoming persistent ids that were acknowledged on that
        /// packet. Entries are deleted from the store once the server reports that stream id as
        /// received.
        /// </summary>
        private readonly SortedDictionary<int, List<string>> ackedServerIds;
        /// <summary>
        /// Incoming stream id mapped to the persistent id received on it, held until an outgoing
        /// packet carries the ack.
        /// </summary>
        private readonly SortedDictionary<int, string> unackedServerIds;
        /// <summary>
        /// Queued outgoing packets indexed by collapse key. A newer message with an equal key
        /// replaces the queued packet's payload instead of being queued again.
        /// </summary>
        private readonly SortedDictionary<CollapseKey, ReliablePacketInfo> collapseKeyMap;

        /// <summary>
        /// Packets waiting to be written, in send order.
        /// </summary>
        private LinkedList<ReliablePacketInfo> toSend;
        /// <summary>
        /// Packets with a persistent id that have been written but not yet acked. They sit in
        /// increasing stream-id order because each one is appended just before SendPacketToWire
        /// gives it the next stream id.
        /// </summary>
        private LinkedList<ReliablePacketInfo> toResend;
        private ulong androidId;
        private ulong securityToken;
        private bool disposed;
        /// <summary>
        /// Last outgoing stream id that the server reported as received.
        /// </summary>
        private int lastDeviceToServerStreamIdReceived;
        /// <summary>
        /// Value of streamIdIn that was last piggybacked to the server. SendPacketToWire compares
        /// against it to know whether new incoming ids have become acked.
        /// </summary>
        private int lastServerToDeviceStreamIdReceived;
        /// <summary>
        /// Stream id of the last outgoing packet. It is 1 after the login request, so the first
        /// packet written after login gets 2.
        /// </summary>
        private int streamIdOut;
        /// <summary>
        /// Count of incoming packets. It is reset to 0 before login, and the login response sets it
        /// to 1.
        /// </summary>
        private int streamIdIn;
        private State state;
        private ErrorCallback errorCallback;
        private MessageReceivedCallback messageReceivedCallback;
        private MessageSentCallback messageSentCallback;

        /// <summary>
        /// The connection is created last because the login builder and the MaybeSendMessage
        /// callback handed to it read the collections set up above.
        /// </summary>
        public MCSClient(SequencedTaskRunner taskRunner,
                  GCMStatsRecorder recorder,
                  IGCMStore gcmStore,
                  Func<LoginRequestBuilder, ProtoSentCallback, IConnection> connectionFactory,
                  IFirebaseLog log)
        {
            this.taskRunner = taskRunner;
            this.log = log;
            this.recorder = recorder;
            this.gcmStore = gcmStore;

            persistentIds = [];
            heartbeatManager = new(taskRunner, log);
            ackedServerIds = [];
            unackedServerIds = [];
            toSend = [];
            toResend = [];
            collapseKeyMap = new(new CollapseKeyComparer());
            customHeartbeatIntervals = [];
            restoredUnackedsServerIds = [];

            connection = connectionFactory(new LoginRequestBuilder(ResetStateAndBuildLoginRequest), new ProtoSentCallback(MaybeSendMessage));
            // Every proto delivered by the connection is routed into HandlePacketFromWire.
            connection.MessageReceived += ConnectionHandlerMessageReceived;
        }

        #region IDisposable implementations

        /// <summary>
        /// Releases the subscription and the heartbeat manager; public calls afterwards throw
        /// ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable implementations

        /// <summary>
        /// Called through the SendHeartbeat delegate given to the heartbeat manager at login.
        /// SendMessage allows a positive TTL only on data stanzas, so the ping takes the zero-TTL
        /// path: it gets no persistent id and is dropped when the endpoint is unreachable.
        /// </summary>
        public void SendHeartbeat()
        {
            ThrowIfDisposed();
            SendMessage(new MCSMessage(MCSProtoTag.HeartbeatPingTag, new HeartbeatPing()));
        }

        /// <summary>
        /// Passed to the heartbeat manager as its ReconnectCallback, so a heartbeat failure resets
        /// the connection with the given reason.
        /// </summary>
        public void OnConnectionResetByHeartbeat(ConnectionResetReason reason)
        {
            ThrowIfDisposed();
            connection.SignalConnectionReset(reason);
        }

        /// <summary>
        /// Must be called once while the state is Unitialized; it moves the state to Loaded and
        /// restores queues and ids from the store's LoadResult. The callbacks are stored before any
        /// early return, so they are set even for a new client.
        /// </summary>
        public void Initialize(ErrorCallback errorCallback,
                               MessageReceivedCallback messageReceivedCallback,
                               MessageSentCallback messageSentCallback,
                               LoadResult loadResult)
        {
            ThrowIfDisposed();
            Check.Equal(state, State.Unitialized);

            state = State.Loaded;

            this.errorCallback = errorCallback;
            this.messageReceivedCallback = messageReceivedCallback;
            this.messageSentCallback = messageSentCallback;

            // Stream id that the login request occupies; outgoing packets start at 2.
            streamIdOut = 1; // Initial value
            androidId = loadResult.AndroidId;
            securityToken = loadResult.SecurityToken;

            // An androidId of zero means no stored credentials, so nothing else is restored and
            // the client heartbeat interval stays unset.
            if (androidId == 0)
            {
                log.Info("No device credentials found, assuming new client.");
                return;
            }

            // Stored credentials must come as a pair: a nonzero androidId requires a nonzero
            // token.
            Check.NotEqual(0, securityToken, $"Security token invalid, while android id is non-zero");

            var message = $"RMQ Load finished with {loadResult.IncomingMessages.Count} incoming acks pending and {loadResult.OutgoingMessages.Count} outgoing messages pending.";
            log.Info(message);

            // Restore incomingIds
            restoredUnackedsServerIds.AddRange(loadResult.IncomingMessages);

            // Restore outgoingMessages
            var sortedMessages = new SortedDictionary<ulong, IMessage>();
            var expiredPersistentIds = new List<string>();

            // Outgoing keys must parse as decimal numbers. One bad key calls errorCallback and
            // abandons the rest of the restore, including heartbeat intervals; messages already
            // reported as expired stay reported.
            foreach (KeyValuePair<string, IMessage> kvp in loadResult.OutgoingMessages)
            {
                ulong key = 0;

                if (!ulong.TryParse(kvp.Key, out key))
                {
                    log.Info($"Invalid restored message.");
                    errorCallback.Invoke();
                    return;
                }

                // Expired messages are reported as TTL_EXCEEDED here and then deleted from the
                // store in one batch below.
                if (kvp.Value.HasTTLExpired())
                {
                    expiredPersistentIds.Add(kvp.Key);
                    NotifyMessageSendStatus(kvp.Value, MessageSendStatus.TTL_EXCEEDED);
                    continue;
                }

                // Keyed by number rather than by string, so "9" sorts before "10"; the ids come
                // from increasing tick counts, which puts the queue back in creation order.
                sortedMessages[key] = kvp.Value;
            }

            if (expiredPersistentIds.Count != 0)
            {
                gcmStore.RemoveOutgoingMessages(expiredPersistentIds, OnGCMUpdateFinished);
            }

            foreach (KeyValuePair<ulong, IMessage> item in sortedMessages)
            {
                string persistentId = item.Key.ToString();
                var tag = item.Value.GetMCSProtoTag()!.Value;
                // Stream id 0 marks a packet not yet written; SendPacketToWire assigns the real
                // one.
                var info = new ReliablePacketInfo(0, persistentId, tag, item.Value);
                toSend.AddLast(info);

                // Collapse keys are registered again so that a new send with the same key
                // overwrites the restored packet instead of queuing a duplicate.
                if (info.Protobuf is DataMessageStanza tempStanza)
                {
                    CollapseKey collapseKey = new(tempStanza);
                    if (collapseKey.IsValid())
                    {
                        collapseKeyMap[collapseKey] = info;
                    }
                }
            }

            foreach (KeyValuePair<string, int> item in loadResult.HeartbeatIntervals)
            {
                // SortedDictionary.Add throws on a duplicate key; Initialize runs only once, so
                // the dictionary is empty here.
                customHeartbeatIntervals.Add(item.Key, item.Value);
            }

            // Zero when no intervals were stored, otherwise the smallest stored value.
            var minHeartbeatIntervalMs = GetMinHeartbeatIntervalMs();
            heartbeatManager.SetClientHeartbeatIntervalMs(minHeartbeatIntervalMs);
        }

        /// <summary>
        /// Requires the Loaded state. The checks force the given credentials to equal the stored
        /// ones unless none are stored.
        /// </summary>
        public void Login(ulong androidId, ulong securityToken)
        {
            ThrowIfDisposed();
            Check.Equal(state, State.Loaded);

            Check.IsTrue(this.androidId == 0 || this.androidId == androidId);
            Check.IsTrue(this.securityToken == 0 || this.securityToken == securityToken);

            // With nothing stored (both zero), a nonzero pair makes both comparisons differ and
            // the pair is adopted. With stored credentials, the checks above already forced
            // equality, so nothing changes.
            if (androidId != this.androidId && securityToken != this.securityToken)
            {
                this.androidId = androidId;
                this.securityToken = securityToken;
            }

            // Restored incoming ids are only meaningful with credentials, because they are
            // reported in a login request.
            Check.IsTrue(this.androidId != 0 || restoredUnackedsServerIds.Count == 0);

            state = State.Connecting;
            // Connecting is set first because the connection later calls
            // ResetStateAndBuildLoginRequest, and the login response handler checks for this
            // state.
            connection.Connect();
        }

        public override string ToString()
            => state.ToString();

        /// <summary>
        /// The disposed flag is set even when disposing is false; managed cleanup runs only from
        /// Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    connection.MessageReceived -= ConnectionHandlerMessageReceived;
                    heartbeatManager.Dispose();
                }

                disposed = true;
            }
        }

        private void ConnectionHandlerMessageReceived(object? sender, ProtoMessageEventArgs message)
        {
            HandlePacketFromWire(message.Protobuf);
        }

        /// <summary>
        /// Builds the login from the current credentials. For example, androidId 255 gives DeviceId
        /// "android-ff" and Resource and User "255". Each given incoming id is listed in
        /// ReceivedPersistentId.
        /// </summary>
        private LoginRequest BuildLoginRequest(IEnumerable<string> receivedPersistentIds)
        {
            var loginRequest = new LoginRequest
            {
                AdaptiveHeartbeat = false,
                AuthService = AuthService.AndroidId,
                AuthToken = securityToken.ToString(),
                Id = "chrome-63.0.3234.0",
                Domain = "mcs.android.com",
                DeviceId = "android-" + androidId.ToString("x"),
                NetworkType = 1,
                Resource = androidId.ToString(),
                User = androidId.ToString(),
                UseRmq2 = true
            };

            loginRequest.Setting.Add(new Setting { Name = LoginSettingDefaultName, Value = "1" });

            foreach (string persistentId in receivedPersistentIds)
            {
                loginRequest.ReceivedPersistentId.Add(persistentId);
            }

            return loginRequest;
        }

        private void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        #region HandlePacketFromWire implementations

        /// <summary>
        /// Each incoming proto first processes any piggybacked ack, then bumps the incoming stream
        /// id, records a persistent id, may send a stream ack, and signals the heartbeat manager.
        /// Only after that does it dispatch on the message type.
        /// </summary>
        private void HandlePacketFromWire(IMessage protobuf)
        {
            if (protobuf == null)
            {
                return;
            }

            MCSProtoTag? tag = protobuf.GetMCSProtoTag();
            string persistentId = protobuf.GetPersistentId();
            int lastStreamIdReceived = protobuf.GetLastStreamIdReceived();

            // Zero means the packet carries no ack of outgoing stream ids.
            if (lastStreamIdReceived != 0)
            {
                lastDeviceToServerStreamIdReceived = lastStreamIdReceived;
                HandleStreamAck(lastStreamIdReceived);

                // The keys are copied with ToList before removal, because removing from the
                // dictionary while enumerating it would throw.
                foreach (int streamId in ackedServerIds.Where(pair => pair.Key <= lastStreamIdReceived).Select(pair => pair.Key).ToList())
                {
                    ackedServerIds.Remove(streamId);
                }
            }

            // Incremented for every packet, including the login response, which then sets it to 1
            // explicitly.
            streamIdIn++;

            if (!string.IsNullOrEmpty(persistentId))
            {
                // Persisting the id keeps it across a restart, so it can be reported in a later
                // login if the server never confirms receipt.
                unackedServerIds[streamIdIn] = persistentId;
                gcmStore.AddIncomingMessage(persistentId, OnGCMUpdateFinished);
            }

            var id = string.IsNullOrEmpty(persistentId) ? "NULL" : persistentId;

            var message = $"Received message of type {protobuf.GetType().Name} " +
                $"with persistent id {id}, " +
                $"stream id {streamIdIn} " +
                $"and last stream id received {lastStreamIdReceived}";

            log.Info(message);

            // For example, the 10th pending incoming id triggers a stream ack, as does any packet
            // requesting an immediate ack. Sending that ack through SendPacketToWire moves the
            // pending ids into ackedServerIds.
            if ((unackedServerIds.Count > 0 && unackedServerIds.Count % UnackedMessageBeforeStreamAck == 0)
                    || protobuf.IsImmediateAckRequested())
            {
                SendMessage(new MCSMessage(MCSProtoTag.IqStanzaTag, Utils.BuildStreamAck()));
            }

            // Any incoming packet counts as proof that the link is alive, not only heartbeat acks.
            heartbeatManager.OnHeartbeatAcked();

            switch (protobuf)
            {
                case LoginResponse response:
                    Check.Equal(State.Connecting, state);
                    log.Info("Received login response:");

                    log.Info("Id: " + response.Id);
                    log.Info("Timestamp: " + response.ServerTimestamp);

                    // A nonzero error code sends the state back to Unitialized, resets the
                    // connection with LOGIN_FAILURE and calls errorCallback. Heartbeats are not
                    // started.
                    if ((response.Error != null) && (response.Error.Code != 0))
                    {
                        state = State.Unitialized;
                        log.Warn($"Error code: {response.Error.Code}");
                        log.Warn("Error message: " + response.Error.Message);

                        log.Warn("Failed to log in to GCM, resetting connection.");
                        connection.SignalConnectionReset(ConnectionResetReason.LOGIN_FAILURE);

                        errorCallback();
                        return;
                    }

                    if (response.HeartbeatConfig != null)
                    {
                        heartbeatManager.UpdateHeartbeatConfig(response.HeartbeatConfig);
                    }

                    state = State.Connected;
                    // The login response occupies incoming stream 1. streamIdOut must still be 1
                    // because nothing can be written before the login completes.
                    streamIdIn = 1;

                    Check.Equal(1, streamIdOut);

                    // The login response goes to the callback synchronously, while data messages
                    // further down are posted.
                    messageReceivedCallback(new MCSMessage(tag!.Value, protobuf));

                    if (toSend.Count != 0)
                    {
                        // Packets queued while disconnected are drained on a later task, not
                        // inside this handler.
                        taskRunner.Post(() => MaybeSendMessage());
                    }

                    // Heartbeats start only after a successful login;
                    // ResetStateAndBuildLoginRequest stops them before the next one.
                    heartbeatManager.Start(new SendHeartbeat(SendHeartbeat), new ReconnectCallback(OnConnectionResetByHeartbeat));
                    break;

                case HeartbeatPing:
                    Check.GreaterOrEqual(streamIdIn, 1);

                    log.Info("Received heartbeat ping, sending ack.");
                    // A ping is answered with an ack through the normal send path, which also
                    // piggybacks streamIdIn.
                    SendMessage(new MCSMessage(MCSProtoTag.HeartbeatAckTag, new HeartbeatAck()));
                    break;

                case HeartbeatAck:
                    Check.GreaterOrEqual(streamIdIn, 1);
                    log.Info("Received heartbeat ack.");
                    break;

                case Close:
                    log.Info("Received close command, resetting connection.");
                    // Loaded allows a later reconnect, because ResetStateAndBuildLoginRequest sets
                    // Connecting again.
                    state = State.Loaded;
                    connection.SignalConnectionReset(ConnectionResetReason.CLOSE_COMMAND);
                    break;

                case IqStanza iqMessage:
                    Check.GreaterOrEqual(streamIdIn, 1);

                    McsProto.Extension extension = iqMessage.Extension;
                    switch (extension.Id)
                    {
                        case 12: // ProtoSelectiveAck
                            if (BuildPersistentIdListFromProto(extension.Data, out List<string> idList))
                            {
                                // Selective acks are applied only when the payload parsed with its
                                // required fields present.
                                HandleSelectiveAck(idList);
                            }
                            break;

                        case 13: // StreamAck -- ignored
                            break;

                        default:
                            log.Info($"Received invalid iq stanza extension {extension.Id}");
                            break;
                    }
                    break;

                case DataMessageStanza dataMessage:
                    Check.GreaterOrEqual(streamIdIn, 1);

                    // Stanzas of the internal category are consumed here and never reach
                    // messageReceivedCallback.
                    if (dataMessage.Category == MCSCategory)
                    {
                        HandleMCSDataMesssage(dataMessage);
                        break;
                    }

                    var receivedMessage = new MCSMessage(tag!.Value, protobuf);
                    // Posted so that the callback runs after packet handling finishes.
                    taskRunner.Post(() => messageReceivedCallback(receivedMessage));
                    break;

                default:
                    log.Info($"Received unexpected message of type {protobuf}");
                    break;
            }
        }

        /// <summary>
        /// Pops every packet at the front of toResend whose stream id is at most the acked id. For
        /// example, with toResend holding stream ids 3, 5 and 8 and an ack of 5, packets 3 and 5
        /// are reported SENT and removed from the store while 8 stays. Incoming acks carried up to
        /// that id are then confirmed.
        /// </summary>
        private void HandleStreamAck(int lastStreamIdReceived)
        {
            List<string> incomingIds = [];
            List<int> outgoingStreamIds = [];

            while (toResend.Count != 0 && toResend.First!.Value.StreamId <= lastStreamIdReceived)
            {
                ReliablePacketInfo packetInfo = toResend.First.Value;
                incomingIds.Add(packetInfo.PersistentId);
                outgoingStreamIds.Add(packetInfo.StreamId);
                NotifyMessageSendStatus(packetInfo.Protobuf, MessageSendStatus.SENT);
                toResend.RemoveFirst();
            }

            var message = $"Server acked {incomingIds.Count} outgoing messages {toResend.Count} remaining unacked";
            log.Info(message);

            // Called even with an empty list.
            gcmStore.RemoveOutgoingMessages(incomingIds, OnGCMUpdateFinished);

            HandleServerConfirmedReceipt(lastStreamIdReceived);
        }

        #endregion HandlePacketFromWire implementations

        /// <summary>
        /// Rejects the message when the queue or the message is too large. A positive TTL makes it
        /// reliable: it gets a persistent id, is persisted and may collapse into a queued packet. A
        /// zero TTL requires a reachable endpoint and gets no persistent id, so it is never kept in
        /// toResend.
        /// </summary>
        private void SendMessage(MCSMessage message)
        {
            long ttl = message.Protobuf.GetTTL();
            Check.GreaterOrEqual(ttl, 0);
            if (toSend.Count > MaxSendQueueSize)
            {
                NotifyMessageSendStatus(message.Protobuf, MessageSendStatus.QUEUE_SIZE_LIMIT_REACHED);
                return;
            }

            if (message.Size > MaxMessageBytes)
            {
                NotifyMessageSendStatus(message.Protobuf, MessageSendStatus.MESSAGE_TOO_LARGE);
                return;
            }

            // The caller's proto is cloned, so setting the persistent id or the queued time later
            // does not change the caller's object.
            ReliablePacketInfo packetInfo = new(message.Tag, message.CloneProtobuf());

            if (ttl > 0)
            {
                Check.Equal(message.Tag, MCSProtoTag.DataMessageStanzaTag);

                CollapseKey collapseKey = new((DataMessageStanza)packetInfo.Protobuf);

                // Only packets still in toSend can match, because PopMessageForSend drops the key
                // once a packet is taken for writing. A match keeps the old persistent id and
                // queue position, and returns without a QUEUED status or a send attempt.
                if (collapseKey.IsValid() && collapseKeyMap.ContainsKey(collapseKey))
                {
                    var prevPacketInfo = collapseKeyMap[collapseKey];
                    log.Info($"Found matching collapse key, Reusing persistent id of {prevPacketInfo.PersistentId}");

                    prevPacketInfo.Protobuf = packetInfo.Protobuf;
                    prevPacketInfo.Protobuf.SetPersistentId(prevPacketInfo.PersistentId);

                    gcmStore.OverwriteOutgoingMessage(prevPacketInfo.PersistentId, message, OnGCMUpdateFinished);

                    return;
                }

                // The id is the current tick count, so later ids are larger numbers; Initialize
                // relies on this ordering.
                string newPersistentId = GetNextPersistentId();
                log.Info("Setting persistent id to " + newPersistentId);
                packetInfo.PersistentId = newPersistentId;
                packetInfo.Protobuf.SetPersistentId(newPersistentId);

                // When the store refuses the message, it is reported and not queued, and the
                // collapse key is not registered.
                if (!gcmStore.AddOutgoingMessage(newPersistentId, new MCSMessage(message.Tag, packetInfo.Protobuf), OnGCMUpdateFinished))
                {
                    NotifyMessageSendStatus(message.Protobuf, MessageSendStatus.APP_QUEUE_SIZE_LIMIT_REACHED);
                    return;
                }
                if (collapseKey.IsValid())
                {
                    collapseKeyMap[collapseKey] = packetInfo;
                }
            }
            else if (!connection.IsEndpointReachable())
            {
                log.Info("No active connection, dropping message.");
                NotifyMessageSendStatus(message.Protobuf, MessageSendStatus.NO_CONNECTION_ON_ZERO_TTL);
                return;
            }

            // Both reliable and zero-TTL messages reach this point; MaybeSendMessage writes at
            // most one packet per call.
            toSend.AddLast(packetInfo);
            NotifyMessageSendStatus(message.Protobuf, MessageSendStatus.QUEUED);

            MaybeSendMessage();
        }

        /// <summary>
        /// The UTC tick count written as a decimal string; it increases with time, which
        /// Initialize's numeric sort relies on.
        /// </summary>
        private string GetNextPersistentId()
            => DateTime.UtcNow.Ticks.ToString();

        /// <summary>
        /// Returns false, leaving idList empty, when the parsed SelectiveAck lacks required fields.
        /// Every listed id must be non-empty.
        /// </summary>
        private bool BuildPersistentIdListFromProto(ByteString bytes, out List<string> idList)
        {
            idList = [];

            var selectiveAck = new SelectiveAck();
            selectiveAck.MergeFrom(bytes);

            if (!selectiveAck.IsInitialized())
            {
                return false;
            }

            foreach (string persistentId in selectiveAck.Id)
            {
                Check.IsTrue(!string.IsNullOrEmpty(persistentId));
                idList.Add(persistentId);
            }

            return true;
        }

        /// <summary>
        /// Matches acked ids against the front of toResend, then the front of toSend, and stops in
        /// each at the first packet not acked. The highest matched stream id confirms incoming
        /// acks. For example, with toResend A(3), B(4), C(5) and ack {A, B}, A and B are reported
        /// SENT, 4 is confirmed, and C is moved back to be resent.
        /// </summary>
        private void HandleSelectiveAck(List<string> idList)
        {
            HashSet<string> outgoingIds = new(idList);

            var lastStreamIdAcked = 0;

            while (toResend.Count != 0 && (outgoingIds.Count != 0))
            {
                ReliablePacketInfo packetInfo = toResend.First!.Value;
                if (!outgoingIds.Contains(packetInfo.PersistentId))
                {
                    break;
                }

                _ = outgoingIds.Remove(packetInfo.PersistentId);
                NotifyMessageSendStatus(packetInfo.Protobuf, MessageSendStatus.SENT);

                var current = packetInfo.StreamId;
                if (current > lastStreamIdAcked)
                {
                    lastStreamIdAcked = current;
                }

                toResend.RemoveFirst();
            }

            // A packet in toSend can match when it was moved back after an earlier write; its
            // StreamId still holds the last value assigned to it.
            while (toSend.Count != 0 && outgoingIds.Count != 0)
            {
                ReliablePacketInfo packetInfo = toSend.First!.Value;
                if (!outgoingIds.Contains(packetInfo.PersistentId))
                {
                    break;
                }

                _ = outgoingIds.Remove(packetInfo.PersistentId);
                NotifyMessageSendStatus(packetInfo.Protobuf, MessageSendStatus.SENT);
                var current = packetInfo.StreamId;
                if (current > lastStreamIdAcked)
                {
                    lastStreamIdAcked = current;
                }

                _ = PopMessageForSend();
            }

            if (lastStreamIdAcked > 0)
            {
                HandleServerConfirmedReceipt(lastStreamIdAcked);
            }

            // Only matched ids are deleted from the store. For example, idList [A, B, X] with X
            // unmatched gives [A, B]; if every id matched, the whole list is used.
            List<string> outAckedPersistentIds = [];
            if (outgoingIds.Count > 0)
            {
                foreach (string id in idList)
                {
                    if (!outgoingIds.Contains(id))
                    {
                        outAckedPersistentIds.Add(id);
                    }
                }
            }
            else
            {
                outAckedPersistentIds = idList;
            }

            var message = $"Server acked {outAckedPersistentIds.Count} messages, {toResend.Count} remaining unacked.";
            log.Info(message);
            gcmStore.RemoveOutgoingMessages(outAckedPersistentIds, OnGCMUpdateFinished);

            // At this point, all packets remaining in toResend should eventually be sent again in their original order.
            log.Info($"Resending {toResend.Count} messages.");
            // Taking from the back of toResend and inserting at the front of toSend keeps the
            // original order: C, D end up first in toSend as C, D.
            while (toResend.Count != 0)
            {
                toSend.AddFirst(toResend.Last!.Value);
                toResend.RemoveLast();
            }

            taskRunner.Post(() => MaybeSendMessage());
        }

        /// <summary>
        /// Removing the collapse key means a later message with the same key queues separately
        /// instead of changing a packet that is being written.
        /// </summary>
        private ReliablePacketInfo PopMessageForSend()
        {
            ReliablePacketInfo packetInfo = toSend.First!.Value;
            toSend.RemoveFirst();

            if (packetInfo.Tag == MCSProtoTag.DataMessageStanzaTag)
            {
                CollapseKey collapseKey = new((DataMessageStanza)packetInfo.Protobuf);

                if (collapseKey.IsValid())
                {
                    _ = collapseKeyMap.Remove(collapseKey);
                }
            }

            return packetInfo;
        }

        /// <summary>
        /// Incoming ids acked on any outgoing stream id up to deviceStreamId are now confirmed, so
        /// they are deleted from the store. For example, with entries {2: [a], 4: [b, c], 7: [d]}
        /// and deviceStreamId 5, a, b and c are removed and 7 stays. The loop runs over a copy
        /// because it removes entries.
        /// </summary>
        private void HandleServerConfirmedReceipt(int deviceStreamId)
        {
            List<string> ackedIds = [];

            foreach (KeyValuePair<int, List<string>> idPair in new SortedDictionary<int, List<string>>(ackedServerIds))
            {
                if (idPair.Key > deviceStreamId)
                {
                    break;
                }
                ackedIds.AddRange(idPair.Value);

                _ = ackedServerIds.Remove(idPair.Key);
            }

            log.Info($"Server confirmed receipt of {ackedIds.Count} acknowledged server messages.");
            gcmStore.RemoveIncomingMessages(ackedIds, OnGCMUpdateFinished);
        }

        /// <summary>
        /// Replies to an IdleNotification with the value "false". Sent is in seconds, and TTL 0
        /// means the reply is dropped unless the endpoint is reachable. Each matching AppData entry
        /// adds one entry to the reply.
        /// </summary>
        private void HandleMCSDataMesssage(DataMessageStanza dataMessage)
        {
            var idleResponseMsg = new DataMessageStanza
            {
                From = GCMFromField,
                Sent = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond,
                Ttl = 0,
            };

            var expectingIdleResponse = false;

            foreach (AppData item in dataMessage.AppData)
            {
                if (item.Key == IdleNotification)
                {
                    expectingIdleResponse = true;
                    idleResponseMsg.AppData.Add(new AppData { Key = IdleNotification, Value = "false" });
                    idleResponseMsg.Category = MCSCategory;
                }
            }

            if (expectingIdleResponse)
            {
                SendMessage(new MCSMessage(MCSProtoTag.DataMessageStanzaTag, idleResponseMsg));
            }

            return;
        }

        /// <summary>
        /// Writes at most one packet per call. It does nothing when the queue is empty or the
        /// endpoint is unreachable, and further packets need another call.
        /// </summary>
        private void MaybeSendMessage()
        {
            ThrowIfDisposed();
            if (toSend.Count == 0)
            {
                return;
            }
            if (!connection.IsEndpointReachable())
            {
                return;
            }

            ReliablePacketInfo packetInfo = PopMessageForSend();

            // An expired packet is dropped from the store, and another attempt is posted so the
            // rest of the queue still drains.
            if (packetInfo.Protobuf.HasTTLExpired())
            {
                // Only reliable packets, which carry a persistent id, are expected to expire here.
                Check.IsTrue(!string.IsNullOrEmpty(packetInfo.PersistentId));

                log.Info("Dropping expired message " + packetInfo.PersistentId + ".");
                NotifyMessageSendStatus(packetInfo.Protobuf, MessageSendStatus.TTL_EXCEEDED);
                gcmStore.RemoveOutgoingMessage(packetInfo.PersistentId, OnGCMUpdateFinished);

                taskRunner.Post(() => MaybeSendMessage());

                return;
            }

            log.Info("Pending output message found, sending.");
            // Zero-TTL packets have no persistent id, so they are not tracked for resend.
            if (!string.IsNullOrEmpty(packetInfo.PersistentId))
            {
                toResend.AddLast(packetInfo);
            }

            SendPacketToWire(packetInfo);
        }

        /// <summary>
        /// Gives the packet the next stream id, so the first packet after login gets 2, and
        /// piggybacks streamIdIn as its ack. If streamIdIn advanced since the last write, all
        /// pending incoming ids move into ackedServerIds under this outgoing id and wait for the
        /// server to confirm it.
        /// </summary>
        private void SendPacketToWire(ReliablePacketInfo packetInfo)
        {
            packetInfo.StreamId = ++streamIdOut;

            log.Info("Sending packet of type " + packetInfo.Protobuf.GetType().Name);

            if (packetInfo.Tag == MCSProtoTag.DataMessageStanzaTag)
            {
                var dataMessage = (DataMessageStanza)packetInfo.Protobuf;
                var sentMs = dataMessage.Sent;

                Check.Greater(sentMs, 0);

                // Both terms are in seconds. For example, Sent 1000 with the clock at 1030 gives a
                // Queued value of 30.
                var queuedTimeMs = (int)((DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond) - sentMs);

                log.Info($"Message was queued for {queuedTimeMs} seconds.");

                dataMessage.Queued = queuedTimeMs;
                recorder.RecordDataSentToWire(dataMessage.Category, dataMessage.To, dataMessage.Id, queuedTimeMs);
            }

            log.Info($"Setting last stream id received to {streamIdIn}");
            packetInfo.Protobuf.SetLastStreamIdReceived(streamIdIn);

            if (streamIdIn != lastServerToDeviceStreamIdReceived)
            {
                lastServerToDeviceStreamIdReceived = streamIdIn;
                List<string> newAckedServerIds = [];
                foreach (KeyValuePair<int, string> item in unackedServerIds)
                {
                    // Incoming ids are recorded under stream ids that never exceed streamIdIn.
                    Check.LessOrEqual(item.Key, lastServerToDeviceStreamIdReceived);
                    newAckedServerIds.Add(item.Value);
                }

                unackedServerIds.Clear();
                ackedServerIds[streamIdOut] = newAckedServerIds;
            }

            connection.SendMessage(packetInfo.Protobuf);
        }

        private void NotifyMessageSendStatus(IMessage protobuf, MessageSendStatus status)
        {
            // Only data stanzas are reported to the recorder and the callback; other packet types
            // return silently.
            if (protobuf.GetMCSProtoTag() != MCSProtoTag.DataMessageStanzaTag)
            {
                return;
            }

            var message = (DataMessageStanza)protobuf;

            recorder.RecordNotifySendStatus(message.Category, message.To, message.Id, status, protobuf.CalculateSize(), message.Ttl);

            messageSentCallback(message.DeviceUserId, message.Category, message.Id, status);
        }

        /// <summary>
        /// Store failures are only logged, and in-memory state is not rolled back.
        /// </summary>
        private void OnGCMUpdateFinished(bool success)
        {
            if (!success)
            {
                log.Info("GCM Update failed!");
            }
        }

        /// <summary>
        /// Zero when no custom interval was loaded, otherwise the smallest loaded value.
        /// </summary>
        private int GetMinHeartbeatIntervalMs()
        {
            if (customHeartbeatIntervals.Count == 0)
            {
                return NoCustomHeartbeat;
            }

            return customHeartbeatIntervals.Select(kvp => kvp.Value).Min();
        }

        /// <summary>
        /// Called by the connection to build each login. It resets the stream counters, stops
        /// heartbeats, and sends every incoming id not yet confirmed in the login request. Unsent
        /// reliable packets are re-queued in order, while zero-TTL and expired ones are dropped.
        /// </summary>
        private LoginRequest ResetStateAndBuildLoginRequest()
        {
            ThrowIfDisposed();

            streamIdIn = 0;
            streamIdOut = 1;
            lastDeviceToServerStreamIdReceived = 0;
            lastServerToDeviceStreamIdReceived = 0;

            heartbeatManager.Stop();

            // Pending and acked-but-unconfirmed incoming ids are both reported again, because the
            // new connection starts new stream numbering.
            foreach (KeyValuePair<int, string> item in unackedServerIds)
            {
                restoredUnackedsServerIds.Add(item.Value);
            }
            unackedServerIds.Clear();

            foreach (KeyValuePair<int, List<string>> item in ackedServerIds)
            {
                restoredUnackedsServerIds.AddRange(item.Value);
            }
            ackedServerIds.Clear();

            var loginRequest = BuildLoginRequest(restoredUnackedsServerIds);

            if (heartbeatManager.HasClientHeartbeatInterval())
            {
                var interval = heartbeatManager.GetClientHeartbeatIntervalMs();
                var heartbeat = new Setting
                {
                    Name = HeartbeatIntervalSettingName,
                    Value = interval.ToString()
                };

                loginRequest.Setting.Add(heartbeat);
            }

            // These ids are filed under stream id 1, the login request, so the server's ack of
            // that stream id confirms them and removes them from the store.
            ackedServerIds[streamIdOut] = new List<string>(restoredUnackedsServerIds);
            restoredUnackedsServerIds.Clear();

            // Written packets go back in front of unsent ones, keeping their original order.
            while (toResend.Count != 0)
            {
                toSend.AddFirst(toResend.Last!.Value);
                toResend.RemoveLast();
            }

            LinkedList<ReliablePacketInfo> unexpiredPackets = [];
            List<string> persistentIdsToRemove = [];

            while (toSend.Count != 0)
            {
                // PopMessageForSend also removes the collapse keys of the packets kept here, and
                // they are not registered again.
                ReliablePacketInfo packetInfo = PopMessageForSend();

                // Zero-TTL packets do not survive a reconnect; they are reported as TTL_EXCEEDED
                // along with expired ones.
                if (packetInfo.Protobuf.GetTTL() <= 0 || packetInfo.Protobuf.HasTTLExpired())
                {
                    if (!string.IsNullOrEmpty(packetInfo.PersistentId))
                    {
                        persistentIdsToRemove.Add(packetInfo.PersistentId);
                    }
                    NotifyMessageSendStatus(packetInfo.Protobuf, MessageSendStatus.TTL_EXCEEDED);
                    continue;
                }

                unexpiredPackets.AddLast(packetInfo);
            }

            if (persistentIdsToRemove.Count != 0)
            {
                log.Info($"Connection reset, {persistentIdsToRemove.Count} messages expired.");
                gcmStore.RemoveOutgoingMessages(persistentIdsToRemove, OnGCMUpdateFinished);
            }

            // The new list holds only unexpired reliable packets in their original order.
            toSend = new(unexpiredPackets);

            var message = $"Resetting state, with {loginRequest.ReceivedPersistentId.Count} incoming acks pending, and {toSend.Count} pending outgoing messages.";
            log.Info(message);

            state = State.Connecting;
            return loginRequest;
        }
    }
}
