/*
 * Bundles incoming and outgoing mail credentials. The constructor throws ArgumentNullException if
 * either is null, so both properties are always set.
 */
using System;

namespace OfficeSuite.Mail.Core
{
	public class MailCredentialsPair
	{
		public MailCredentialsPair(MailCredentials incomingCredentials, MailCredentials outgoingCredentials)
		{
			this.IncomingCredentials = incomingCredentials ?? throw new ArgumentNullException(nameof(incomingCredentials));
			this.OutgoingCredentials = outgoingCredentials ?? throw new ArgumentNullException(nameof(outgoingCredentials));
		}

		public MailCredentials IncomingCredentials { get; }

		public MailCredentials OutgoingCredentials { get; }
	}
}
