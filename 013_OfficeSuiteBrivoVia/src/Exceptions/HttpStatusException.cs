/*
 * Signals an HTTP failure whose body held no error object, keeping only the status code.
 */
using System;
using System.Net;

namespace OfficeSuite.BrivoVia.Exceptions
{
	public class HttpStatusException : BrivoViaHttpException
	{
		/// <summary>
		/// The message shows both the number and the enum name, so status 404 produces a message
		/// ending in "404 NotFound".
		/// </summary>
		public HttpStatusException(HttpStatusCode statusCode) : base(statusCode, $"MS Connect answered {(int)statusCode} {statusCode}")
		{
		}

		public override string ToString()
		{
			return $"MS Connect answered HTTP {(int)StatusCode} ({StatusCode}) without an error of its own in the body{Environment.NewLine} {base.ToString()}";
		}
	}
}
