/*
 * Mail spooler contract that adds a certificate validation error event to the general spooler and
 * async activation contracts.
 */
using System;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Tasks;

namespace OfficeSuite.Mail.Core.Interfaces;

/// <summary>
/// Interface for mail spooler.
/// </summary>
public interface IMailSpooler : ISpooler, IAsyncActivatable
{
    event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;
}
