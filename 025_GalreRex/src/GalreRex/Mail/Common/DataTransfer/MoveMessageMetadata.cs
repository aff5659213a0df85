/*
 * Records a moved message's id with its unique id before and after the move.
 */
namespace OfficeSuite.Mail.Common.DataTransfer;

public class MoveMessageMetadata
{
	public ulong MessageId { get; set; }
	public string OldUniqueId { get; set; }
	public string NewUniqueId { get; set; }
}
