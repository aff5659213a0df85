/*
 * Event data telling listeners whether the wizard ended with an account added.
 */
using System;

namespace OfficeSuite.Organizer.App.Wizard.Data
{
	public class WizardCompletedEventArgs : EventArgs
	{
		public bool AccountAdded { get; set; }
	}
}
