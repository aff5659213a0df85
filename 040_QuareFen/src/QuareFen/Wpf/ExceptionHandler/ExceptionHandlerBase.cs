using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace QuareFen.Wpf.ExceptionHandler
{
    /// <summary>
    /// Hooks an application's exception sources once it is created: the dispatcher's unhandled
    /// exceptions, the app domain's unhandled and first-chance exceptions, and the task scheduler's
    /// unobserved task exceptions. A program's handler overrides the sources it reports.
    /// </summary>
    public abstract class ExceptionHandlerBase
    {
        protected ExceptionHandlerBase(Application application)
        {
            Application = application;
            application.DispatcherUnhandledException += ApplicationDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            AppDomain.CurrentDomain.FirstChanceException += CurrentDomainFirstChanceException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerUnobservedTaskException;
        }

        protected Application Application { get; }

        protected virtual void ApplicationDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
        }

        protected virtual void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }

        protected virtual void CurrentDomainFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
        }

        protected virtual void TaskSchedulerUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
        }
    }
}
