/*
 * Event payloads: a decrypted message string, a raw protobuf message and a network availability
 * flag, each set once through the constructor and exposed read-only.
 */
using System;
using Google.Protobuf;

namespace Firebase.Cloud.Messaging.EventArguments
{
	public class MessageEventArgs : EventArgs
	{
		public MessageEventArgs(string message)
		{
			Message = message;
		}

		public string Message { get; }
	}

	public class ProtoMessageEventArgs : EventArgs
	{
		public ProtoMessageEventArgs(IMessage protobuf)
		{
			Protobuf = protobuf;
		}

		public IMessage Protobuf { get; }
	}

	public class NetworkChangedEventArgs : EventArgs
	{
		public NetworkChangedEventArgs(bool isAvailable)
		{
			IsAvailable = isAvailable;
		}

		public bool IsAvailable { get; }
	}
}
