using System;
using System.Collections.Generic;

namespace QuareFen.Ipc
{
    /// <summary>
    /// Hands each message to the serializer registered for its type; a type without one cannot
    /// be sent.
    /// </summary>
    public class CompositeSerializer : IMessageSerializer
    {
        private readonly IDictionary<Type, IMessageSerializer> serializers;

        public CompositeSerializer()
            : this(new Dictionary<Type, IMessageSerializer>())
        {
        }

        public CompositeSerializer(IDictionary<Type, IMessageSerializer> serializers)
        {
            this.serializers = serializers;
        }

        public byte[] Serialize(object message)
        {
            return GetSerializer(message.GetType()).Serialize(message);
        }

        public object Deserialize(Type messageType, byte[] data)
        {
            return GetSerializer(messageType).Deserialize(messageType, data);
        }

        private IMessageSerializer GetSerializer(Type messageType)
        {
            if (!serializers.TryGetValue(messageType, out var serializer))
            {
                throw new ArgumentException($"No serializer is registered for {messageType.FullName}.", nameof(messageType));
            }

            return serializer;
        }
    }
}
