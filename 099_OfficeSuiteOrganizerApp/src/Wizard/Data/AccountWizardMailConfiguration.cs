/*
 * Holds the incoming and outgoing mail connection settings the account wizard settles on, together
 * with the connection test outcome, plus event data saying whether an account was added.
 */
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using System;

namespace OfficeSuite.Organizer.App.Wizard.Data
{
    public class AccountWizardMailConfiguration
    {
        public MailConnectionSettings IncomingSettings { get; set; }
        public MailConnectionSettings OutgoingSettings { get; set; }
        public ConnectionTestResult ConnectionResult { get; set; }
    }

    public class WizardCompletedEventArgs : EventArgs
    {
        public bool AccountAdded { get; set; }
    }
}
