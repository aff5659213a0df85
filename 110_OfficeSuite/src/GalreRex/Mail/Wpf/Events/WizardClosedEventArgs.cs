namespace OfficeSuite.Organizer.Wpf.Events
{
	/// <summary>
	/// Encapsulates wizard closed event.
	/// </summary>
	public class WizardClosedEventArgs
	{
		/// <summary>
		/// Gets or sets a value indicating whether the wizard was successful.
		/// </summary>
		public bool Successful { get; set; }
	}
}
