using System;

namespace QuareFen
{
    /// <summary>
    /// Receives the exception of work that nobody awaits.
    /// </summary>
    public interface IErrorHandler
    {
        void HandleError(Exception ex);
    }

    public static class ErrorHandler
    {
        /// <summary>
        /// Swallows the exception, for work whose failure is already handled inside it.
        /// </summary>
        public static readonly IErrorHandler DoNothing = new DoNothingErrorHandler();

        private sealed class DoNothingErrorHandler : IErrorHandler
        {
            public void HandleError(Exception ex)
            {
            }
        }
    }
}
