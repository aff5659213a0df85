/*
 * Holds a message part's raw header and body bytes as separate arrays.
 */
namespace OfficeSuite.Mail.Core
{
	public class EncodedMessagePartContent
	{
		public byte[] Header { get; set; }

		public byte[] Body { get; set; }
	}
}
