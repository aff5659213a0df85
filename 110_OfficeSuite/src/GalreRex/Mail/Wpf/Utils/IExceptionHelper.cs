/*
 * Declares a contract for running an action, plain or awaited, while passing any caught Exception
 * and the operation string to a callback. Each variant returns a bool, and two optional
 * ExceptionType lists choose which errors are handled or counted as success.
 */
namespace GalreRex.Mail.Wpf.Utils
{
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface IExceptionHelper
	{
		bool ExecuteActionOnNotHandledExceptions { get; set; }

		bool HandleExceptions(Action action, Action<Exception, string> exceptionAction, string operation,
					IEnumerable<ExceptionType> handleExceptions = null, IEnumerable<ExceptionType> treatAsSuccess = null);

		Task<bool> HandleExceptionsAsync(Func<Task> action, Func<Exception, string, Task> exceptionAction, string operation,
					IEnumerable<ExceptionType> handleExceptions = null, IEnumerable<ExceptionType> treatAsSuccess = null);

		/// <summary>
		/// Unlike HandleExceptionsAsync, this pairs an awaited action with a synchronous exception
		/// callback.
		/// </summary>
		Task<bool> HandleExceptionsWithActionAsync(Func<Task> action, Action<Exception, string> exceptionAction, string operation,
					IEnumerable<ExceptionType> handleExceptions = null, IEnumerable<ExceptionType> treatAsSuccess = null);
	}
}
