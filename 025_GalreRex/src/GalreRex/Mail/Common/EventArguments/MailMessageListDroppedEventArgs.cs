/*
 * Event data that carries the message references of a dropped message list.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Common.DataTransfer;

namespace OfficeSuite.Mail.Common.EventArguments;

public class MailMessageListDroppedEventArgs : EventArgs
{
	public IEnumerable<MailMessagesInfo> Data { get; set; }
}
