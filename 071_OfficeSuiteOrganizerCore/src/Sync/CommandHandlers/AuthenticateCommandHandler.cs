/*
 * Handles AuthenticateCommand by opening a connection through the stateless connection tester and
 * logging before and after. The command carries no data, so the handler's only input is the
 * injected tester. Any exception from ConnectAsync propagates to the caller, and the second log
 * line is then skipped.
 */
using OfficeSuite.Framework;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Storage;
using System;
using System.Threading;
using System.Threading.Tasks;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.Core.Sync.CommandHandlers
{
    /// <summary>
    /// Handler for <see cref="AuthenticateCommand"/>
    /// </summary>
    public class AuthenticateCommandHandler : ICommandHandler<AuthenticateCommand, CommandExecutionContext>
    {
        private readonly ILogger logger;
        private readonly IStatelessConnectionTester connectionTester;

        public AuthenticateCommandHandler(ILogger logger, IStatelessConnectionTester connectionTester)
        {
            this.logger = logger;
            this.connectionTester = connectionTester;
        }

        public async Task Execute(AuthenticateCommand command, CommandExecutionContext context,
            CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
        {
            logger.LogInfo("Authenticating...");

            // Only the shutdown token is passed. Once connecting has started, a graceful
            // cancellation from the client or a priority change does not interrupt it; only
            // shutdown does.
            await connectionTester.ConnectAsync(shutdownCancellationToken);

            logger.LogInfo("Аuthenticated");
        }
    }
}
