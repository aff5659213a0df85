/*
 * Carries the raw response text that could not be used, optionally with the parse error as the
 * inner exception and the source of the message.
 */
using System;

namespace OfficeSuite.BrivoVia.Exceptions
{
	public class BadResponseException : BrivoViaException
	{
		public readonly string Response;

		public BadResponseException(string response)
		{
			Response = response;
		}

		/// <summary>
		/// Reads parseError.Message before anything else, so parseError must not be null.
		/// </summary>
		public BadResponseException(string response, Exception parseError)
			: base(parseError.Message, parseError)
		{
			Response = response;
		}

		public override string ToString()
		{
			return $"Bad response \"{Response}\"\n{base.ToString()}";
		}
	}
}
