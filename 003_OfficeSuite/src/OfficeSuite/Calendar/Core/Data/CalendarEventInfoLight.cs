/*
 * Immutable holder that pairs an event's local integer id and long version with its protocol
 * string id and version, all set once in the constructor.
 */
namespace OfficeSuite.Calendar.Core.Data
{
	class CalendarEventInfoLight
	{
		public CalendarEventInfoLight(int localId, long localVersion, string protocolId, string protocolVersion)
		{
			this.LocalId = localId;
			this.LocalVersion = localVersion;
			this.ProtocolId = protocolId;
			this.ProtocolVersion = protocolVersion;
		}

		public int LocalId { get; }

		public long LocalVersion { get; }

		public string ProtocolId { get; }

		public string ProtocolVersion { get; }
	}
}
