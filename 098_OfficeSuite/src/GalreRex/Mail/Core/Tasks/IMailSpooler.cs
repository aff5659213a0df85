/*
 * Combines the spooler contract with synchronous and asynchronous activation, adding events for
 * operation state changes and certificate validation errors.
 */
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Tasks;
using System;

namespace OfficeSuite.Mail.Core.Tasks
{
	public interface IMailSpooler : ISpooler, IActivatable, IAsyncActivatable
	{
		event EventHandler<MailOperationStateChangedEventArgs> StateChanged;

		event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;
	}
}
