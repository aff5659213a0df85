/*
 * Acts as the schedule view's dialog host, so that a modal dialog request shows a localized notice
 * instead of an editor: appointments cannot be created in a read-only calendar. After the notice,
 * the dialog view model is cancelled. Non-modal requests and Close do nothing.
 */
using MiraLor.Localization;
using OfficeSuite.Framework.Wpf;
using MSControl = Telerik.Windows.Controls;
using MSFramework = OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    public class ReadOnlyCalendarDialog : MSControl.ScheduleView.IScheduleViewDialogHost
    {
        private readonly ILocalization localization;

        public ReadOnlyCalendarDialog(ILocalization localization)
        {
            this.localization = localization;
        }

        /// <summary>
        /// No window is opened here, so there is nothing to close.
        /// </summary>
        public void Close()
        {
        }

        public void Show(bool isModal)
        {
            if (isModal)
            {
                var messageBoxDialog = new Modules.MSApp.Dialogs.GaldeTixDialog();
                // The owner window is found by walking up from ScheduleView. If DataContext is an
                // AppointmentDialogViewModel, it is then cancelled so that no appointment is
                // created.
                messageBoxDialog.Show(ScheduleView.FindParent<System.Windows.Window>(),
                                      localization.Localize("OSM_Calendar_CannotCreateAppointmentInReadOnlyCalendarMessage"),
                                      localization.Localize("OSM_Calendar_CannotCreateAppointmentInReadOnlyCalendarTitle"),
                                      Framework.Wpf.Prism.MessageBoxButton.Ok,
                                      Framework.Wpf.Prism.MessageBoxImage.Information);

                (DataContext as MSControl.AppointmentDialogViewModel)?.Cancel();
            }
        }

        public object DataContext { get; set; }

        public System.Windows.Style Style { get; set; }

        public object Content { get; set; }

        public MSControl.ScheduleViewBase ScheduleView { get; set; }

        #region EventHandlers

        /// <summary>
        /// Closed is declared to satisfy the interface and is never raised here.
        /// </summary>
        public event System.EventHandler<MSControl.WindowClosedEventArgs> Closed;

        #endregion EventHandlers
    }
}
