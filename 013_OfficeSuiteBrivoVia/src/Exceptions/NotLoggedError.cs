namespace OfficeSuite.BrivoVia.Exceptions
{
	/// <summary>
	/// Thrown when the user is not logged in and the target API need authentication.
	/// </summary>
	public class NotLoggedError : BrivoViaException
	{
		/// <summary>
		/// Carries no message; the type alone marks the condition.
		/// </summary>
		public NotLoggedError()
		{
		}
	}
}
