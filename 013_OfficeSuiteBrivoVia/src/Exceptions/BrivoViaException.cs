/*
 * Base exception for the library, offering the three standard Exception constructors; several
 * other exceptions here derive from it.
 */
using System;

namespace OfficeSuite.BrivoVia.Exceptions
{
	public class BrivoViaException : Exception
	{
		public BrivoViaException()
		{
		}

		public BrivoViaException(string message) : base(message)
		{
		}

		public BrivoViaException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
