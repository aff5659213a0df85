using System;
using System.Collections.Generic;

namespace GalreRex.Mail.Common.DataTransfer;

[Serializable]
public class MailItemsInfo
{
	public List<MailMessagesInfo> MessagesInfo { get; set; } = new();
}
