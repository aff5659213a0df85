/*
 * Prism command that asks its IConfirmable source for confirmation before running the delegate,
 * and runs nothing when the answer is false.
 */
using OfficeSuite.Framework;
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public class ConfirmedDelegateCommand : DelegateCommand
    {
        private readonly ILogger logger;
        private readonly IConfirmable source;

        public ConfirmedDelegateCommand(ILogger logger, IConfirmable source, Action executeMethod)
            : base(executeMethod)
        {
            this.logger = logger;
            this.source = source;
        }

        public ConfirmedDelegateCommand(ILogger logger, IConfirmable source, Action executeMethod, Func<bool> canExecuteMethod)
            : base(executeMethod, canExecuteMethod)
        {
            this.logger = logger;
            this.source = source;
        }

        protected override void Execute(object? parameter)
        {
            // Execute returns before the confirmation finishes; the task is handed to Forget with
            // the logger instead of being awaited.
            ExecuteAsync(parameter).Forget(logger);
        }

        private async Task ExecuteAsync(object? parameter)
        {
            if (await source.AskForConfirmation())
            {
                // Runs after the await, on the context captured when Execute was called.
                base.Execute(parameter);
            }
        }
    }
}
