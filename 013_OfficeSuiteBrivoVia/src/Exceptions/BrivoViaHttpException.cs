using System.Net;

namespace OfficeSuite.BrivoVia.Exceptions
{
	/// <summary>
	/// The server answered a JSON call with an error status; StatusCode keeps that status.
	/// </summary>
	public class BrivoViaHttpException : BrivoViaException
	{
		public BrivoViaHttpException(HttpStatusCode statusCode, string message) : base(message)
		{
			StatusCode = statusCode;
		}

		public HttpStatusCode StatusCode { get; }
	}
}
