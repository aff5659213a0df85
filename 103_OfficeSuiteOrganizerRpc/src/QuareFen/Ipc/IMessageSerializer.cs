using System;

namespace QuareFen.Ipc
{
    /// <summary>
    /// Turns the arguments and results of pipe calls into bytes and back.
    /// </summary>
    public interface IMessageSerializer
    {
        byte[] Serialize(object message);

        object Deserialize(Type messageType, byte[] data);
    }
}
