/*
 * Two results of the retry dialog: Cancel, the zero default, or Retry.
 */
using System.Windows;
using OfficeSuite.Organizer.App.Wizard;

namespace OfficeSuite.Organizer.App.Wizard.Dialogs;

public enum WizardRetryDialogResult
{
	Cancel,
	Retry
}
