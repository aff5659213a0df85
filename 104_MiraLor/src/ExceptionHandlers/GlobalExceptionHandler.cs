/*
 * Records exceptions that escape the WPF dispatcher, the AppDomain and unobserved tasks: each is
 * logged, and Exception instances go to telemetry tagged with their source. Only dispatcher
 * exceptions can be marked handled. Those are BrivoViaException and its subclasses, plus
 * WebException and OperationCanceledException of exactly those types, and the application keeps
 * running after them. One instance shows at most one message box, none in automation test mode and
 * none for cancellations.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.Telemetry;
using QuareFen.Wpf.ExceptionHandler;

using MiraLor.Exceptions;

using OfficeSuite.BrivoVia.Exceptions;

namespace MiraLor.ExceptionHandlers;

public class GlobalExceptionHandler : ExceptionHandlerBase
{
    private const string SentryMessage = "Unhandled Exception occurred!";

    private readonly ITelemetry telemetry;
    private readonly ILogger logger;
    private readonly bool automationTestModeEnabled;

    /// <summary>
    /// Each telemetry report carries one of these three tags, keyed by class name, naming the hook
    /// that caught the exception.
    /// </summary>
    private readonly Dictionary<string, string> dispatcherTag = new()
    {
        { nameof(GlobalExceptionHandler), "Dispatcher" }
    };

    private readonly Dictionary<string, string> currentDomainTag = new()
    {
        { nameof(GlobalExceptionHandler), "CurrentDomain" }
    };

    private readonly Dictionary<string, string> taskSchedulerTag = new()
    {
        { nameof(GlobalExceptionHandler), "TaskScheduler" }
    };

    /// <summary>
    /// Set the first time a message box is shown and never reset.
    /// </summary>
    private bool alreadyShown = false;

    public GlobalExceptionHandler(Application application, ITelemetry telemetry, ILogger logger, bool automationTestModeEnabled)
        : base(application)
    {
        this.telemetry = telemetry;
        this.logger = logger;
        this.automationTestModeEnabled = automationTestModeEnabled;
    }

    protected override void ApplicationDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        // Reported and logged before the handling decision, so exceptions left unhandled are
        // recorded too.
        this.telemetry.SendException(SentryMessage, e.Exception, null, this.dispatcherTag, false);

        this.logger.LogError(e.Exception);

        // WebException and OperationCanceledException match exactly; subclasses of them stay
        // unhandled, while any BrivoViaException subclass is handled.
        Type contextType = e.Exception.GetType();

        if (e.Exception is BrivoViaException || contextType == typeof(WebException) || contextType == typeof(OperationCanceledException))
        {
            // Marks the exception as handled; exceptions of any other type are left as they
            // arrived.
            e.Handled = true;

            // No message box in automation test mode, so tests are not blocked by a modal dialog.
            // A user-initiated cancel shows no message box either.
            if (!this.alreadyShown && !this.automationTestModeEnabled && e.Exception is not (OperationCanceledException or BrivoViaCanceled))
            {
                // The flag is set before the modal box opens, so an exception raised while the box
                // is open does not show a second one.
                this.alreadyShown = true;

                switch(e.Exception)
                {
                    case WebException:
                        MessageBox.Show(SharedStrings.NoConnectionError, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    case ServerUnavailableException:
                        MessageBox.Show(SharedStrings.NoConnectionError, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    // Any other handled BrivoViaException gets the generic error text.
                    default:
                        MessageBox.Show(SharedStrings.OSM_GenericErrorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                }
            }
        }
    }

    protected override void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject is typed object, so only Exception instances reach telemetry, while
        // every object is logged through ToString.
        if (e.ExceptionObject is Exception exception)
        {
            this.telemetry.SendException(SentryMessage, exception, null, this.currentDomainTag, false);
        }

        this.logger.LogError(e.ExceptionObject.ToString());
    }

    /// <summary>
    /// Only records the task's exception; it does not mark it observed.
    /// </summary>
    protected override void TaskSchedulerUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        this.telemetry.SendException(SentryMessage, e.Exception, null, this.taskSchedulerTag, false);

        this.logger.LogError(e.Exception);
    }
}
