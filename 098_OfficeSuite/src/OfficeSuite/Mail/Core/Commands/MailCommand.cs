using System.Threading;
using OfficeSuite.Mail.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Commands
{
    /// <summary>
    /// A command on one of the account's connections; a cancelled run stops before it starts.
    /// </summary>
    public abstract class MailCommand : IMailCommand
    {
        protected MailCommand(IConnectionStatus connection)
        {
            Connection = connection;
        }

        protected IConnectionStatus Connection { get; }

        public virtual bool CanBeCancelled => false;

        public object Execute(CancellationToken gracefulToken, CancellationToken shutdownToken)
        {
            shutdownToken.ThrowIfCancellationRequested();
            if (CanBeCancelled)
            {
                gracefulToken.ThrowIfCancellationRequested();
            }

            return ExecuteInternal(gracefulToken, shutdownToken);
        }

        public abstract object ExecuteInternal(CancellationToken gracefulToken, CancellationToken shutdownToken);

        /// <summary>
        /// A fresh copy to queue again after a cancellation; commands with per-run state give their own.
        /// </summary>
        public virtual ISpoolerCommand Clone() => (ISpoolerCommand)MemberwiseClone();

        IMailCommand IMailCommand.Clone() => (IMailCommand)Clone();
    }
}
