/*
 * Client-side bit flags on a message, stored as ulong. Each member is its own bit, so values
 * combine with bitwise OR.
 */
using System;

namespace OfficeSuite.Mail.Common.Enums;

[Flags]
public enum ClientFlags : ulong
{
	None = 0,
	ContainsCalendar = 1 << 0,
	InvitationAccepted = 1 << 1,
	InvitationAcceptedTentative = 1 << 2,
	InvitationDeclined = 1 << 3,
	DownloadRemoteContent = 1 << 4,
	PendingResyncDeletion = 1 << 5,
	AlwaysApplyRenderingSecurityPolicy = 1 << 6
}
