/*
 * Serializable reference to one message by account, message id and folder id, with that folder's
 * flags.
 */
using System;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Mail.Common.DataTransfer;

[Serializable]
public class MailMessagesInfo
{
	public int AccountId { get; set; }
	public ulong MessageId { get; set; }
	public ulong FolderId { get; set; }
	public FolderFlags FolderFlags { get; set; }
}
