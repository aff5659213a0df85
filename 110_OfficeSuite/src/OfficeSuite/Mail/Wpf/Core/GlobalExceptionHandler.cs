/*
 * Logs unhandled exceptions from three sources it subscribes to on construction: the app domain,
 * unobserved faulted tasks and the WPF dispatcher. Only dispatcher exceptions can be suppressed
 * here. Everything else is logged and left to the runtime's default handling.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Threading;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Wpf.Core
{
	public class GlobalExceptionHandler
	{
		private readonly Application application;
		private readonly ILogger logger;


		public GlobalExceptionHandler(Application application, ILogger logger)
		{
			this.application = application;
			this.logger = logger;

			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
			application.DispatcherUnhandledException += Application_DispatcherUnhandledException;
		}


		private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			Type type = e.Exception.GetType();
			// The comparison is on exact type, so subclasses such as TaskCanceledException are not
			// marked handled. Both cases are still logged below.
			if (type == typeof(ObjectDisposedException) || type == typeof(OperationCanceledException))
			{
				e.Handled = true;
			}

			logger.LogException(e.Exception);
		}

		private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			logger.LogException(e.Exception);
		}


		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject need not be an Exception; other objects are logged through ToString.
			Exception exception = e.ExceptionObject as Exception;
			if (exception != null)
			{
				logger.LogException(exception);
			}
			else
			{
				logger.Log(LogType.Exception, e.ExceptionObject.ToString());
			}
		}

	}
}
