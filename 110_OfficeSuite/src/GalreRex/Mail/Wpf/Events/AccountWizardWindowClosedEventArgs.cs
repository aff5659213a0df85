using System;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Events
{
	/// <summary>
	/// Event arguments for on window closed for the <see cref="GalreRex.Mail.Wpf.Views.AccountWizard" />
	/// </summary>
	public class AccountWizardWindowClosedEventArgs : EventArgs
	{
		/// <summary>
		/// Gets or sets a value indicating how this wizard ended
		/// </summary>
		/// <value>
		/// The wizard completions type.
		/// </value>
		public AccountWizardCompletionType WizardCompletionsType { get; set; }
	}
}
