using System;

namespace OfficeSuite.TagManager
{
	/// <summary>
	/// Thrown when the tag manager fails to load
	/// </summary>
	[Serializable]
	public class TagManagerLoadingException : Exception
	{
		/// <summary>
		/// Standard exception constructors; the no-argument one leaves the default message.
		/// </summary>
		public TagManagerLoadingException()
		{
		}

		public TagManagerLoadingException(string message) : base(message)
		{
		}

		public TagManagerLoadingException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
