/*
 * Runs a caller's delegate and turns the exceptions it throws into a yes/no result according to
 * two category lists: which exceptions to handle and which to treat as success. Each caught
 * exception is logged, then the caller's handler may run, and then it is either swallowed or
 * rethrown. One synchronous and two asynchronous entry points share the same rules and the list
 * defaults from GetExceptionsToHandleList, and differ only in whether the action and the handler
 * are awaited.
 */
using MailKit.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Wpf.Utils
{
    public class ExceptionHelper : IExceptionHelper
    {
        public ExceptionHelper(ILogger logger, IDispatcher dispatcher)
        {
            this.logger = logger;
            this.dispatcher = dispatcher;
        }

        private ILogger logger;
        private IDispatcher dispatcher;

        /// <summary>
        /// When true, the handler also runs for exceptions that are about to be rethrown, though
        /// never for ones treated as success.
        /// </summary>
        public bool ExecuteActionOnNotHandledExceptions { get; set; }

        /// <summary>
        /// Returns true if the action completes, and the success flag if a handled exception
        /// occurs. Unhandled exceptions are rethrown. Example: with handleExceptions
        /// {AuthenticationFailed}, an IOException is logged, the handler is skipped unless the
        /// property above is set, and the IOException is rethrown.
        /// </summary>
        public bool HandleExceptions(Action action, Action<Exception, string> exceptionAction, string operation, IEnumerable<ExceptionType> handleExceptions = null, IEnumerable<ExceptionType> treatAsSuccess = null)
        {
            // A null handle list becomes {OperationCancelled, Exception}; because Exception acts
            // as a catch-all category, every exception is swallowed by default.
            List<ExceptionType> handleList = GetExceptionsToHandleList(handleExceptions);
            // The empty default stops the built-in handle defaults from applying here, so by
            // default no exception counts as success.
            List<ExceptionType> successList = GetExceptionsToHandleList(treatAsSuccess, new ExceptionType[] { });

            bool handled = false;
            bool success = false;

            try
            {
                action.Invoke();
                return true;
            }
            catch (OperationCanceledException ex)
            {
                // This catch must stay before the general one, or cancellations would only be
                // judged against the Exception category.
                handled = handleList.Contains(ExceptionType.OperationCancelled) || handleList.Contains(ExceptionType.Exception);
                success = successList.Contains(ExceptionType.OperationCancelled) || successList.Contains(ExceptionType.Exception);

                LogAndExecuteHandler(operation, ex, handled, success, exceptionAction);

                if (!handled)
                {
                    // A bare throw rethrows the original exception with its stack trace.
                    throw;
                }
            }
            catch (AuthenticationException ex)
            {
                // MailKit's authentication failure gets its own category, and the Exception
                // catch-all covers it as well.
                handled = handleList.Contains(ExceptionType.AuthenticationFailed) || handleList.Contains(ExceptionType.Exception);
                success = successList.Contains(ExceptionType.AuthenticationFailed) || successList.Contains(ExceptionType.Exception);

                LogAndExecuteHandler(operation, ex, handled, success, exceptionAction);

                if (!handled)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Anything not matched above is handled only when the Exception catch-all is
                // listed.
                handled = handleList.Contains(ExceptionType.Exception);
                success = successList.Contains(ExceptionType.Exception);

                LogAndExecuteHandler(operation, ex, handled, success, exceptionAction);

                if (!handled)
                {
                    throw;
                }
            }

            // Reached only after a handled exception; true when its category was in the success
            // list, otherwise false.
            return success;
        }

        /// <summary>
        /// Uses the given list when it is non-null, else def, else the built-in defaults. The
        /// result is always a new list copied from the chosen sequence.
        /// </summary>
        private List<ExceptionType> GetExceptionsToHandleList(IEnumerable<ExceptionType> handleExceptions, IEnumerable<ExceptionType> def = null)
        {
            List<ExceptionType> retVal = new List<ExceptionType>();

            if (def == null && handleExceptions == null)
            {
                handleExceptions = GetDefaultExceptionsToHandle();
            }
            else if(handleExceptions == null)
            {
                handleExceptions = def;
            }

            retVal.AddRange(handleExceptions);
            return retVal;
        }

        private IEnumerable<ExceptionType> GetDefaultExceptionsToHandle()
        {
            return new ExceptionType[] { ExceptionType.OperationCancelled, ExceptionType.Exception };
        }

        /// <summary>
        /// Same rules as HandleExceptions, but it awaits both the action and the asynchronous
        /// handler.
        /// </summary>
        public async Task<bool> HandleExceptionsAsync(Func<Task> action, Func<Exception, string, Task> exceptionAction, string operation, IEnumerable<ExceptionType> handleExceptions = null, IEnumerable<ExceptionType> treatAsSuccess = null)
        {
            List<ExceptionType> handleList = GetExceptionsToHandleList(handleExceptions);
            List<ExceptionType> successList = GetExceptionsToHandleList(treatAsSuccess, new ExceptionType[] { });

            bool handled = false;
            bool success = false;

            try
            {
                // Awaiting brings faults from the returned task into these catch blocks;
                // TaskCanceledException derives from OperationCanceledException, so it counts as
                // OperationCancelled.
                await action.Invoke();
                return true;
            }
            catch (OperationCanceledException ex)
            {
                handled = handleList.Contains(ExceptionType.OperationCancelled) || handleList.Contains(ExceptionType.Exception);
                success = successList.Contains(ExceptionType.OperationCancelled) || successList.Contains(ExceptionType.Exception); ;

                await LogAndExecuteHandlerAsync(operation, ex, handled, success, exceptionAction);

                if (!handled)
                {
                    throw;
                }
            }
            catch (AuthenticationException ex)
            {
                handled = handleList.Contains(ExceptionType.AuthenticationFailed) || handleList.Contains(ExceptionType.Exception);
                success = successList.Contains(ExceptionType.AuthenticationFailed) || successList.Contains(ExceptionType.Exception);

                await LogAndExecuteHandlerAsync(operation, ex, handled, success, exceptionAction);

                if (!handled)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                handled = handleList.Contains(ExceptionType.Exception);
                success = successList.Contains(ExceptionType.Exception);

                await LogAndExecuteHandlerAsync(operation, ex, handled, success, exceptionAction);

                if (!handled)
                {
                    throw;
                }
            }

            return success;
        }

        /// <summary>
        /// Same rules again, with an awaited action and a synchronous handler that goes through
        /// LogAndExecuteHandler.
        /// </summary>
        public async Task<bool> HandleExceptionsWithActionAsync(Func<Task> action, Action<Exception, string> exceptionAction, string operation, IEnumerable<ExceptionType> handleExceptions = null, IEnumerable<ExceptionType> treatAsSuccess = null)
        {
            List<ExceptionType> handleList = GetExceptionsToHandleList(handleExceptions);
            List<ExceptionType> successList = GetExceptionsToHandleList(treatAsSuccess, new ExceptionType[] { });

            bool handled = false;
            bool success = false;

            try
            {
                await action.Invoke();
                return true;
            }
            catch (OperationCanceledException ex)
            {
                handled = handleList.Contains(ExceptionType.OperationCancelled) || handleList.Contains(ExceptionType.Exception);
                success = successList.Contains(ExceptionType.OperationCancelled) || successList.Contains(ExceptionType.Exception); ;

                LogAndExecuteHandler(operation, ex, handled, success, exceptionAction);

                if (!handled)
                {
                    throw;
                }
            }
            catch (AuthenticationException ex)
            {
                handled = handleList.Contains(ExceptionType.AuthenticationFailed) || handleList.Contains(ExceptionType.Exception);
                success = successList.Contains(ExceptionType.AuthenticationFailed) || successList.Contains(ExceptionType.Exception);

                LogAndExecuteHandler(operation, ex, handled, success, exceptionAction);

                if (!handled)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                handled = handleList.Contains(ExceptionType.Exception);
                success = successList.Contains(ExceptionType.Exception);

                LogAndExecuteHandler(operation, ex, handled, success, exceptionAction);

                if (!handled)
                {
                    throw;
                }
            }

            return success;
        }

        /// <summary>
        /// Every caught exception is logged, whatever its outcome. The handler runs only when the
        /// exception is not a success and is either handled or the property above is set. If the
        /// handler throws, its exception leaves the calling method in place of the original.
        /// </summary>
        private async Task LogAndExecuteHandlerAsync(string operation, Exception ex, bool isHandled, bool isSuccess, Func<Exception, string, Task> exceptionAction)
        {
            logger.Log(LogType.Debug, $"Exception occured in operation: {operation}");
            logger.LogException(ex);

            if (!isSuccess)
            {
                if (isHandled || ExecuteActionOnNotHandledExceptions)
                {
                    await exceptionAction.Invoke(ex, operation);
                }
            }
        }

        /// <summary>
        /// Synchronous counterpart of the method above; the null-conditional call lets callers pass
        /// no handler.
        /// </summary>
        private void LogAndExecuteHandler(string operation, Exception ex, bool isHandled, bool isSuccess, Action<Exception, string> exceptionAction)
        {
            logger.Log(LogType.Debug, $"Exception occured in operation: {operation}");
            logger.LogException(ex);

            if (!isSuccess)
            {
                if (isHandled || ExecuteActionOnNotHandledExceptions)
                {
                    exceptionAction?.Invoke(ex, operation);
                }
            }
        }
    }
}
