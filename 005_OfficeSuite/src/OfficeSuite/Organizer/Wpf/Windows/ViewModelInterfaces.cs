/*
 * Declares a view model that exposes a close interaction and a contract for a progress window. Two
 * enums serve the account migration wizard: one names its views and one names the state of each
 * account.
 */
using System.Windows;
using System.Windows.Threading;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.OAuth2;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    public interface IClosableViewModel
    {
        InteractionRequest CloseInteraction { get; }
    }

    public interface IProgressReportWindow
    {
        string Title { get; set; }
        string Description { get; set; }
        /// <summary>
        /// Exposes the window's Dispatcher so work from other threads can be marshalled onto its UI
        /// thread.
        /// </summary>
        Dispatcher Dispatcher { get; }

        /// <summary>
        /// Progress is passed as a value out of a total, not as a percentage.
        /// </summary>
        void SetProgress(int value, int total);

        /// <summary>
        /// Cancelled lets the running operation learn that the user stopped it, separately from
        /// OperationCompleted and Close.
        /// </summary>
        event EventHandler<EventArgs> Cancelled;

        Window Owner { get; set; }
        bool CanClose { get; set; }
        void Close();
        bool? ShowDialog();
        void OperationCompleted();
    }
}

namespace OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration
{
    public enum MigrationWizardView
    {
        None,
        Chooser,
        CalendarPassword,
        OAuth,
    }

    public enum OrganizerAccountState
    {
        None,
        Migrated,
        CalendarMightNotBeSupported,
        RequireCredentials,
        RequireOauth,
    }
}
