/*
 * A Prism DelegateCommand<T> that asks its IConfirmable source before running the wrapped
 * delegate. Execute starts ExecuteAsync without awaiting it and hands the task to Forget with the
 * logger. The delegate runs only after the confirmation task completes with true.
 */
using System;
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using Prism.Commands;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.Wpf.Core;

/*
 * The command will execute its delegate only if IConfirmable.AskForConfirmation returns true
 */
public class ConfirmedDelegateCommand<T> : DelegateCommand<T>
{
    public ConfirmedDelegateCommand(ILogger logger, IConfirmable source, Action<T> executeMethod)
        : base(executeMethod)
    {
        this.logger = logger;
        this.source = source;
    }

    public ConfirmedDelegateCommand(ILogger logger, IConfirmable source, Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        : base(executeMethod, canExecuteMethod)
    {
        this.logger = logger;
        this.source = source;
    }

    protected override void Execute(object parameter)
    {
        ExecuteAsync(parameter).Forget(logger);
    }

    private async Task ExecuteAsync(object parameter)
    {
        if (await source.AskForConfirmation())
        {
            // The untyped parameter is cast to T here, so a parameter of another type makes the
            // cast throw inside the forgotten task.
            base.Execute((T)parameter);
        }
    }

    private readonly ILogger logger;
    private readonly IConfirmable source;
}
