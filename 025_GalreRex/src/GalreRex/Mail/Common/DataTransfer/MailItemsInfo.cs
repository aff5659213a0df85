/*
 * Wraps a serializable list of message references that starts empty, not null.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Common.DataTransfer;

[Serializable]
public class MailItemsInfo
{
	public List<MailMessagesInfo> MessagesInfo { get; set; } = new();
}
