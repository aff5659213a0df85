/*
 * Serializable reference to a message part by its account id and part id.
 */
using System;

namespace OfficeSuite.Mail.Common.DataTransfer;

[Serializable]
public class MailMessagePartInfo
{
	public int AccountId { get; set; }
	public ulong MessagePartId { get; set; }
}
