/*
 * Folder attribute bit flags, one power of two each, so a folder can carry several, such as Inbox
 * with HasChildren (16384 | 128 = 16512).
 */
using System;

namespace OfficeSuite.Mail.Common.Enums;

[Flags]
public enum MailFolderAttributes
{
	None = 0,
	NoInferiors = 1,
	NoSelect = 2,
	Marked = 4,
	Unmarked = 8,
	NonExistent = 16,
	Subscribed = 32,
	Remote = 64,
	HasChildren = 128,
	HasNoChildren = 256,
	All = 512,
	Archive = 1024,
	Drafts = 2048,
	Flagged = 4096,
	Important = 8192,
	Inbox = 16384,
	Junk = 32768,
	Sent = 65536,
	Trash = 131072
}
