using System;

namespace OfficeSuite.BrivoVia.Exceptions
{
	/// <summary>
	/// Thrown when no response is received from the target server. (Http connection error).
	/// </summary>
	public class ServerUnavailableException : BrivoViaException
	{
		public ServerUnavailableException()
		{}

		/// <summary>
		/// Use the overload with an inner exception to keep the underlying connection failure.
		/// </summary>
		public ServerUnavailableException(string message) : base(message)
		{}

		public ServerUnavailableException(string message, Exception inner): base(message, inner)
		{}
	}
}
