using System;
using GalreRex.Organizer.Common.Enums;

namespace GalreRex.Mail.Common.DataTransfer;

[Serializable]
public class MailMessagesInfo
{
	public int AccountId { get; set; }
	public ulong MessageId { get; set; }
	public ulong FolderId { get; set; }
	public FolderFlags FolderFlags { get; set; }
}
