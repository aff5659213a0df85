/*
 * Pairs a protobuf message with its MCS tag and caches its serialized size, computed once in the
 * constructor. CloneProtobuf copies the message by matching its concrete generated type and
 * calling that type's Clone.
 */
using System;
using Google.Protobuf;
using McsProto;

namespace Firebase.Cloud.Messaging.Base
{
	public class MCSMessage
	{
		public MCSMessage(MCSProtoTag tag, IMessage protobuf)
		{
			Protobuf = protobuf;
			Tag = tag;
			// Stored at construction, so later changes to the message do not change Size.
			Size = Protobuf.CalculateSize();
		}

		public long Size { get; }

		public MCSProtoTag Tag { get; }

		public IMessage Protobuf { get; }

		public IMessage CloneProtobuf()
		{
			switch (Protobuf)
			{
				case HeartbeatPing heartbeatPing:
					return heartbeatPing.Clone();
				case HeartbeatAck heartbeatAck:
					return heartbeatAck.Clone();
				case LoginRequest loginRequest:
					return loginRequest.Clone();
				case LoginResponse loginResponse:
					return loginResponse.Clone();
				case Close close:
					return close.Clone();
				case IqStanza iqStanza:
					return iqStanza.Clone();
				case DataMessageStanza dataMessageStanza:
					return dataMessageStanza.Clone();
				case StreamErrorStanza streamErrorStanza:
					return streamErrorStanza.Clone();
			}

			// Reached for any message type not matched above.
			throw new InvalidCastException("unknown protobuf");
		}
	}
}
