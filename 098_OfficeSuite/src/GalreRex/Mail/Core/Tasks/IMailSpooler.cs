using GalreRex.Mail.Core.Commands;
using GalreRex.Organizer.Common.EventArguments;
using GalreRex.Organizer.Common.Interfaces;
using GalreRex.Organizer.Core.Tasks;
using System;

namespace GalreRex.Mail.Core.Tasks
{
	/// <summary>
	/// Spooler for mail commands, with events for operation state and certificate errors.
	/// </summary>
	public interface IMailSpooler : ISpooler, IActivatable, IAsyncActivatable
	{
		event EventHandler<MailOperationStateChangedEventArgs> StateChanged;

		/// <summary>
		/// Raised when a server certificate fails validation.
		/// </summary>
		event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;
	}
}
