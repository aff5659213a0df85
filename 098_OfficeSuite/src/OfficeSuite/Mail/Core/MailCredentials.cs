/*
 * A username with an optional password. Both constructors reject null, but the username-only
 * constructor leaves Password null.
 */
using System;

namespace OfficeSuite.Mail.Core
{
	public class MailCredentials
	{
		public MailCredentials(string username)
		{
			this.Username = username ?? throw new ArgumentNullException(nameof(username));
		}

		public MailCredentials(string username, string password) : this(username)
		{
			this.Password = password ?? throw new ArgumentNullException(nameof(password));
		}

		public string Username { get; }

		public string Password { get; }
	}
}
