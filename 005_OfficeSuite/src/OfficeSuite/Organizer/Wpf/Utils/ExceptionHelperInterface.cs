/*
 * Classifies exceptions into kinds and declares helpers that run an action, synchronously or
 * asynchronously. Failures go to a callback together with an operation name. Each helper returns a
 * bool outcome.
 */
namespace OfficeSuite.Organizer.Wpf.Utils
{
    public enum ExceptionType
    {
        OperationCancelled,
        AuthenticationFailed,
        ConnectionFailed,
        AccessViolation,
        OutOfMemory,
        IOError,
        FileNotFound,
        CustomException,
        Exception
    }

    public interface IExceptionHelper
    {
        bool ExecuteActionOnNotHandledExceptions { get; set; }

        /// <summary>
        /// The two optional lists of exception kinds both default to null.
        /// </summary>
        bool HandleExceptions(Action action, Action<Exception, string> exceptionAction, string operation, IEnumerable<ExceptionType> handleExceptions= null, IEnumerable<ExceptionType> treatAsSuccess = null);
        Task<bool> HandleExceptionsAsync(Func<Task> action, Func<Exception, string, Task> exceptionAction, string operation, IEnumerable<ExceptionType> handleExceptions = null, IEnumerable<ExceptionType> treatAsSuccess = null);
        /// <summary>
        /// Unlike the previous overload, the action here is still awaited but the failure callback
        /// is synchronous.
        /// </summary>
        Task<bool> HandleExceptionsWithActionAsync(Func<Task> action, Action<Exception, string> exceptionAction, string operation, IEnumerable<ExceptionType> handleExceptions = null, IEnumerable<ExceptionType> treatAsSuccess = null);
    }
}
