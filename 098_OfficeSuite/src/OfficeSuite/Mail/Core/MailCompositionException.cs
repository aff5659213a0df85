/*
 * Wraps another exception raised while composing mail and keeps it as the inner exception.
 */
using System;

namespace OfficeSuite.Mail.Core
{
	public class MailCompositionException : Exception
	{
		public MailCompositionException(Exception innerException) : base(string.Empty, innerException)
		{ }
	}
}
