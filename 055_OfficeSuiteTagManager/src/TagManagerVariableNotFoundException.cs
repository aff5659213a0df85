using System;

namespace OfficeSuite.TagManager
{
	/// <summary>
	/// Thrown when a tag manager variable is not found
	/// </summary>
	[Serializable]
	public class TagManagerVariableNotFoundException : Exception
	{
		public TagManagerVariableNotFoundException()
		{
		}

		/// <summary>
		/// This overload sets the variable name but passes no message to the base, so Message stays
		/// the default text.
		/// </summary>
		public TagManagerVariableNotFoundException(string variableName)
		{
			this.VariableName = variableName;
		}

		/// <summary>
		/// The variable name is kept apart from the message so callers can read it without parsing
		/// text.
		/// </summary>
		public TagManagerVariableNotFoundException(string variableName, string message) : base(message)
		{
			this.VariableName = variableName;
		}

		public TagManagerVariableNotFoundException(string variableName, string message, Exception inner) : base(message, inner)
		{
			this.VariableName = variableName;
		}

		/// <summary>
		/// Name of the missing variable
		/// </summary>
		public string VariableName { get; private set; }
	}
}
