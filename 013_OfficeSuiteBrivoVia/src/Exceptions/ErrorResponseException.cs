/*
 * Wraps an HTTP status code and the API error parsed from the reply, using the error's message as
 * the exception message.
 */
using System;
using System.Net;
using OfficeSuite.BrivoVia.Data.Errors;

namespace OfficeSuite.BrivoVia.Exceptions
{
	public class ErrorResponseException : BrivoViaHttpException
	{
		/// <summary>
		/// error must be non-null, because its Message is read when the base constructor is called.
		/// </summary>
		public ErrorResponseException(HttpStatusCode statusCode, ApiError error) : base(statusCode, error.Message)
		{
			Error = error;
		}

		public ApiError Error { get; }

		public override string ToString()
		{
			return $"MS Connect answered HTTP {(int)StatusCode} ({StatusCode}) with error '{Error.Code}': '{Error.Message}'{Environment.NewLine} {base.ToString()}";
		}
	}
}
