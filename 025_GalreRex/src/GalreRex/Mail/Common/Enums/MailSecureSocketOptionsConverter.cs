/*
 * Maps the app's socket security choices onto MailKit's SecureSocketOptions by meaning rather than
 * by number, since the two enums number them differently.
 */
using MailKit.Security;

namespace OfficeSuite.Mail.Common.Enums;

public static class MailSecureSocketOptionsConverter
{
	public static SecureSocketOptions ToSecureSocketOptions(this MailSecureSocketOptions options)
	{
		switch (options)
		{
			case MailSecureSocketOptions.None:
				return SecureSocketOptions.None;
			case MailSecureSocketOptions.SslTlsOnConnect:
				return SecureSocketOptions.SslOnConnect;
			case MailSecureSocketOptions.StartTls:
				return SecureSocketOptions.StartTls;
			case MailSecureSocketOptions.StartTlsWhenAvailable:
				return SecureSocketOptions.StartTlsWhenAvailable;
			// Auto, and any number that isn't a named member, both fall through to MailKit's Auto.
			default:
				return SecureSocketOptions.Auto;
		}
	}
}
