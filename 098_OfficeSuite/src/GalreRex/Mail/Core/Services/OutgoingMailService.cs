/*
 * Queues a send of the outbox instead of sending mail directly: a command is built by name through
 * the injected factory and posted to the outbound spooler at normal priority. Exceptions from
 * building or posting are logged rather than passed to the caller.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Core.Extensions;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace OfficeSuite.Mail.Core.Services
{
	public class OutgoingMailService : IOutgoingMailService
	{
		readonly IOutboundSpooler outboundSpooler;
		readonly Func<string, IMailCommand> commandFactory;
		readonly ILogger logger;

		public OutgoingMailService(
			IOutboundSpooler outboundSpooler,
			Func<string, IMailCommand> commandFactory,
			ILogger logger)
		{
			this.outboundSpooler = outboundSpooler;
			this.commandFactory = commandFactory;
			this.logger = logger;
		}

		public async Task SendOutboxMessages(CancellationToken cancellationToken = default)
		{
			try
			{
				var cmd = this.commandFactory(nameof(SendOutboxMessagesCommand));

				// Any cancellation exception this post raises is also caught and only logged.
				await this.outboundSpooler.PostAsync(cmd, ExecutionPriority.Normal, cancellationToken);
			}
			catch (Exception ex)
			{
				this.logger.LogException(ex);
			}
		}
	}
}
