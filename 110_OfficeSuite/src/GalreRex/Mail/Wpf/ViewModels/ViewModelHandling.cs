namespace GalreRex.Mail.Wpf.ViewModels
{
    using System;

    using GalaSoft.MvvmLight;

    using GalreRex.Mail.Wpf.Utils;

    /// <summary>
    /// This class should inherit by view models which are updating synchronization in another threads.
    /// </summary>
    public class ViewModelHandling : ViewModelBase
    {
        /// <summary>
        /// A protected mutable field, so derived view models can replace the helper.
        /// </summary>
        protected IExceptionHelper ExceptionHelper;

        /// <summary>
        /// Initialize a new instance of the <see cref="ViewModelHandling"/> class.
        /// </summary>
        /// <param name="exceptionHelper">Exception helper for displaying exceptions and resolve them.</param>
        public ViewModelHandling(IExceptionHelper exceptionHelper)
        {
            this.ExceptionHelper = exceptionHelper;
        }

        /// <summary>
        /// Placeholder for handling an exception thrown by an update operation; currently does nothing.
        /// </summary>
        /// <param name="exception">The thrown exception</param>
        /// <param name="operation">The source/target of the exception</param>
        protected void HandleServerOperationException(Exception exception, string operation)
        {
        }
    }
}
