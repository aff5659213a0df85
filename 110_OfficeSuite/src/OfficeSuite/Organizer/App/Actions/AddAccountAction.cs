/*
 * Shows the account wizard when an interaction request carries an AddAccountNotification. It
 * builds the window from the injected factory, gives it the window hosting the associated element
 * as its owner, sends an analytics event, and opens it modally.
 */
using System.Windows;
using System.Windows.Interactivity;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.App.Models.Notifications;
using OfficeSuite.Organizer.App.Windows.Services;
using OfficeSuite.Organizer.App.Wizard.Windows;

namespace OfficeSuite.Organizer.App.Actions;

internal class AddAccountAction : TriggerAction<FrameworkElement>
{
	/// <summary>
	/// Must be set before the trigger fires, because Invoke uses it with no null check.
	/// </summary>
	public IAccountWizardWindowFactory AccountWizardWindowFactory { get; set; }

	protected override void Invoke(object parameter)
	{
		if (parameter is InteractionRequestedEventArgs<object> { Context: AddAccountNotification })
		{
			Window owner = Window.GetWindow(AssociatedObject);

			AccountWizardWindow accountWizardWindow = AccountWizardWindowFactory.CreateAccountWizardWindow();
			accountWizardWindow.Owner = owner;
			object dataContext = accountWizardWindow.DataContext;

			MiraLor.Utils.Analytics.MSAnalytics.TrackEvent("Account Wizard Started (Change Account)", "OfficeSuite Mail - Account Wizard", null);

			accountWizardWindow.ShowDialog();
		}
	}
}
