/*
 * Capability bit flags that combine with bitwise OR; None means no capability.
 */
using System;

namespace OfficeSuite.Mail.Common.Enums;

[Flags]
public enum MailCapabilities
{
	None = 0,
	IsGmail = 1,
	UnSelectCapability = 2
}
