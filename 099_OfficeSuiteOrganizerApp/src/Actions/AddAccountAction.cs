/*
 * Opens the account wizard when an interaction request carries an AddAccountNotification. The
 * factory builds the window, the optional tracker logs the start, and ShowDialog then blocks until
 * the wizard closes.
 */
using System.Collections.Generic;
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.InteractionRequest;

using System.Windows;
using OfficeSuite.Organizer.App.Models.Notifications;
using OfficeSuite.Organizer.App.Wizard.Windows;
using OfficeSuite.Organizer.App.Windows.Services;

namespace OfficeSuite.Organizer.App.Actions
{
    class AddAccountAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Not null-checked before use, so it must be assigned before the trigger fires on an
        /// AddAccountNotification.
        /// </summary>
        public IAccountWizardWindowFactory AccountWizardWindowFactory { get; set; }
        public MiraLor.Utils.Analytics.IAnalyticsTracker AnalyticsTracker { get; set; }

        protected override void Invoke(object parameter)
        {
            if (parameter is InteractionRequestedEventArgs<object> interactionRequestEventArgs)
            {
                if (interactionRequestEventArgs.Context is AddAccountNotification)
                {
                    var accountWizard = AccountWizardWindowFactory.CreateAccountWizardWindow();
                    // The null-conditional call lets the wizard open without analytics when no
                    // tracker is set.
                    AnalyticsTracker?.TrackEvent("account_wizard", new Dictionary<string, object>
                    {
                        {"action", "Account Wizard Started"},
                    });
                    // Modal, so Invoke returns only after the wizard window closes.
                    accountWizard.ShowDialog();
                }
            }
        }
    }
}
