/*
 * Socket security choices. The numbers don't follow declaration order (Auto is 1), and
 * StartTlsWhenAvailable has no Description.
 */
using System.ComponentModel;

namespace OfficeSuite.Mail.Common.Enums;

public enum MailSecureSocketOptions
{
	[Description("OSM_MailSecureOptionNone")]
	None = 0,

	[Description("OSM_MailSecureOptionSslOnConnect")]
	SslTlsOnConnect = 2,

	[Description("OSM_MailSecureOptionStartTls")]
	StartTls = 3,

	[Description("OSM_MailSecureOptionAuto")]
	Auto = 1,

	StartTlsWhenAvailable = 4
}
