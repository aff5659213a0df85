using System;
using Firebase.Cloud.Messaging.Base;
using Google.Protobuf;
using McsProto;

namespace Firebase.Cloud.Messaging.Engine
{
    /// <summary>
    /// Helpers over the connection's messages.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Extension ids of an IqStanza: a list of acknowledged persistent ids, and a plain stream ack.
        /// </summary>
        private const int SelectiveAckExtension = 12;
        private const int StreamAckExtension = 13;

        /// <summary>
        /// Acknowledges every message received so far (the stream id is set when it is written).
        /// </summary>
        public static IqStanza BuildStreamAck() => new IqStanza
        {
            Type = IqStanza.Types.IqType.Set,
            Id = string.Empty,
            Extension = new McsProto.Extension { Id = StreamAckExtension, Data = ByteString.Empty },
        };

        /// <summary>
        /// Acknowledges the given persistent ids.
        /// </summary>
        public static IqStanza BuildSelectiveAck(System.Collections.Generic.IEnumerable<string> persistentIds)
        {
            var selectiveAck = new SelectiveAck();
            selectiveAck.Id.AddRange(persistentIds);
            return new IqStanza
            {
                Type = IqStanza.Types.IqType.Set,
                Id = string.Empty,
                Extension = new McsProto.Extension { Id = SelectiveAckExtension, Data = selectiveAck.ToByteString() },
            };
        }

        public static string GetPersistentId(this IMessage protobuf) => protobuf switch
        {
            DataMessageStanza data => data.PersistentId,
            IqStanza iq => iq.PersistentId,
            _ => string.Empty,
        };

        public static void SetPersistentId(this IMessage protobuf, string persistentId)
        {
            switch (protobuf)
            {
                case DataMessageStanza data:
                    data.PersistentId = persistentId;
                    break;
                case IqStanza iq:
                    iq.PersistentId = persistentId;
                    break;
            }
        }

        /// <summary>
        /// The last stream id of the other side that this message acknowledges; 0 for none.
        /// </summary>
        public static int GetLastStreamIdReceived(this IMessage protobuf) => protobuf switch
        {
            HeartbeatPing ping => ping.LastStreamIdReceived,
            HeartbeatAck ack => ack.LastStreamIdReceived,
            LoginResponse login => login.LastStreamIdReceived,
            IqStanza iq => iq.LastStreamIdReceived,
            DataMessageStanza data => data.LastStreamIdReceived,
            _ => 0,
        };

        public static void SetLastStreamIdReceived(this IMessage protobuf, int streamId)
        {
            switch (protobuf)
            {
                case HeartbeatPing ping:
                    ping.LastStreamIdReceived = streamId;
                    break;
                case HeartbeatAck ack:
                    ack.LastStreamIdReceived = streamId;
                    break;
                case LoginRequest login:
                    login.LastStreamIdReceived = streamId;
                    break;
                case IqStanza iq:
                    iq.LastStreamIdReceived = streamId;
                    break;
                case DataMessageStanza data:
                    data.LastStreamIdReceived = streamId;
                    break;
            }
        }

        /// <summary>
        /// Seconds that a data message may wait to be sent; 0 for one that is sent only while
        /// connected, and for every other message.
        /// </summary>
        public static long GetTTL(this IMessage protobuf) => protobuf is DataMessageStanza data ? data.Ttl : 0;

        /// <summary>
        /// A data message with a TTL that has waited longer than it since it was sent (Sent counts
        /// seconds on the clock of DateTime.Ticks, as the client sets it).
        /// </summary>
        public static bool HasTTLExpired(this IMessage protobuf) =>
            protobuf is DataMessageStanza data && data.Ttl > 0
            && DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond > data.Sent + data.Ttl;

        /// <summary>
        /// The server asks for an ack at once rather than with the next batch.
        /// </summary>
        public static bool IsImmediateAckRequested(this IMessage protobuf) => protobuf is DataMessageStanza data && data.ImmediateAck;

        /// <summary>
        /// The kind of the message; null for a message that the connection does not carry.
        /// </summary>
        public static MCSProtoTag? GetMCSProtoTag(this IMessage protobuf) => protobuf switch
        {
            HeartbeatPing => MCSProtoTag.HeartbeatPingTag,
            HeartbeatAck => MCSProtoTag.HeartbeatAckTag,
            LoginRequest => MCSProtoTag.LoginRequestTag,
            LoginResponse => MCSProtoTag.LoginResponseTag,
            Close => MCSProtoTag.CloseTag,
            IqStanza => MCSProtoTag.IqStanzaTag,
            DataMessageStanza => MCSProtoTag.DataMessageStanzaTag,
            StreamErrorStanza => MCSProtoTag.StreamErrorStanzaTag,
            _ => null,
        };
    }
}
