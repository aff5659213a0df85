using System;
using System.Collections.Generic;
using GalreRex.Mail.Common.DataTransfer;

namespace GalreRex.Mail.Common.EventArguments;

public class MailMessageListDroppedEventArgs : EventArgs
{
	public IEnumerable<MailMessagesInfo> Data { get; set; }
}
