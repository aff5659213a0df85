using System;
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.EventArguments;
using Google.Protobuf;
using McsProto;

namespace Firebase.Cloud.Messaging.Engine
{
    /// <summary>
    /// Builds the login request that opens each connection.
    /// </summary>
    public delegate LoginRequest LoginRequestBuilder();

    /// <summary>
    /// Told when the connection has written a message, so that the next one can go.
    /// </summary>
    public delegate void ProtoSentCallback();

    public delegate void ErrorCallback();

    public delegate void MessageReceivedCallback(MCSMessage message);

    public delegate void MessageSentCallback(long deviceUserId, string appId, string messageId, MessageSendStatus status);

    public delegate void SendHeartbeat();

    public delegate void ReconnectCallback(ConnectionResetReason reason);

    /// <summary>
    /// Why the connection is dropped and opened again.
    /// </summary>
    public enum ConnectionResetReason
    {
        LOGIN_FAILURE,
        CLOSE_COMMAND,
        HEARTBEAT_FAILURE,
        SOCKET_FAILURE,
        NETWORK_CHANGE,
    }

    /// <summary>
    /// What became of an outgoing message.
    /// </summary>
    public enum MessageSendStatus
    {
        QUEUED,
        SENT,
        QUEUE_SIZE_LIMIT_REACHED,
        APP_QUEUE_SIZE_LIMIT_REACHED,
        MESSAGE_TOO_LARGE,
        NO_CONNECTION_ON_ZERO_TTL,
        TTL_EXCEEDED,
    }

    /// <summary>
    /// The steps of <see cref="MCSClient"/>: loaded from the store, logging in, logged in.
    /// </summary>
    public enum State
    {
        Unitialized,
        Loaded,
        Connecting,
        Connected,
    }

    /// <summary>
    /// The wire under <see cref="MCSClient"/>: it logs in with the builder's request on each
    /// connect, writes messages and hands on those it reads.
    /// </summary>
    public interface IConnection : IDisposable
    {
        event EventHandler<ProtoMessageEventArgs> MessageReceived;

        void Connect();

        void SendMessage(IMessage message);

        /// <summary>
        /// Drops the connection and connects again.
        /// </summary>
        void SignalConnectionReset(ConnectionResetReason reason);

        bool IsEndpointReachable();
    }

    /// <summary>
    /// An outgoing message with what it is known by: its persistent id (none for one that is not
    /// kept) and the stream id that carried it (0 until written).
    /// </summary>
    public class ReliablePacketInfo
    {
        public ReliablePacketInfo(MCSProtoTag tag, IMessage protobuf)
            : this(0, null, tag, protobuf)
        {
        }

        public ReliablePacketInfo(int streamId, string persistentId, MCSProtoTag tag, IMessage protobuf)
        {
            StreamId = streamId;
            PersistentId = persistentId;
            Tag = tag;
            Protobuf = protobuf;
        }

        public int StreamId { get; set; }

        public string PersistentId { get; set; }

        public MCSProtoTag Tag { get; }

        public IMessage Protobuf { get; set; }
    }
}
