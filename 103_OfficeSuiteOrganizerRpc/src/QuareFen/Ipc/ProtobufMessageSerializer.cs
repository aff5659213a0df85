using System;
using Google.Protobuf;

namespace QuareFen.Ipc
{
    /// <summary>
    /// Serializes one protocol buffers message type with its generated parser.
    /// </summary>
    public class ProtobufMessageSerializer<T> : IMessageSerializer where T : IMessage<T>
    {
        private readonly MessageParser<T> parser;

        public ProtobufMessageSerializer(MessageParser<T> parser)
        {
            this.parser = parser;
        }

        public byte[] Serialize(object message)
        {
            return ((IMessage)message).ToByteArray();
        }

        public object Deserialize(Type messageType, byte[] data)
        {
            return parser.ParseFrom(data);
        }
    }
}
