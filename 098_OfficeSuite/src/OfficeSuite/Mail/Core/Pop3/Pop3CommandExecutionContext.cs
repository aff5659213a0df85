using OfficeSuite.Organizer.Core.Sync;

namespace OfficeSuite.Mail.Core.Pop3
{
	/// <summary>
	/// Contains data about the POP3 connection for the duration of the action's execution.
	/// </summary>
	internal class Pop3CommandExecutionContext : CommandExecutionContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Pop3CommandExecutionContext"/> class.
		/// </summary>
		/// <param name="pop3Connection">The command's pop3 connection.</param>
		public Pop3CommandExecutionContext(Pop3Connection pop3Connection)
		{
			// The connection is set once here and is the same one for the whole action.
			Pop3Connection = pop3Connection;
		}

		/// <summary>
		/// Gets the connection.
		/// </summary>
		public Pop3Connection Pop3Connection { get; }
	}
}
