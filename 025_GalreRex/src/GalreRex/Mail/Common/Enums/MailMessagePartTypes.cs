/*
 * Flags for kinds of message part. Each Description holds a disposition or content-type text.
 * Unknown is zero, so HasFlag(Unknown) returns true for any value; test for it with equality
 * instead.
 */
using System;
using System.ComponentModel;

namespace OfficeSuite.Mail.Common.Enums;

[Flags]
public enum MailMessagePartTypes
{
	[Description("unknown")]
	Unknown = 0,

	[Description("attachment")]
	Attachment = 1,

	[Description("inline")]
	Inline = 2,

	[Description("form-data")]
	FormData = 4,

	[Description("text")]
	Text = 8,

	[Description("text/plain")]
	TextPlain = 16,

	[Description("text/html")]
	TextHtml = 32,

	[Description("message/rfc822")]
	MessageRfc822 = 64,

	[Description("text/calendar")]
	TextCalendar = 128,

	[Description("multipart")]
	Multipart = 256
}
