using System;

namespace OfficeSuite.BrivoVia.Exceptions
{
	/// <summary>
	/// Derives directly from Exception, so catching BrivoViaException does not catch it.
	/// </summary>
	public class HttpTransferException : Exception
	{
		public HttpTransferException(string message) : base(message)
		{
		}

		public HttpTransferException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
