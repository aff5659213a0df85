/*
 * Code-behind for the read-only appointment viewer window, which does the same as the editor: it
 * loads its XAML and refreshes the HTML editor's link commands whenever the ribbon's go-to-webpage
 * context menu opens.
 */
using CommonServiceLocator;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Analytics;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using CalendarRibbonBarView = OfficeSuite.Calendar.Wpf.Views.Appointments.AppointmentRibbonBarView;
using CalendarRibbonContextMenuType = OfficeSuite.Calendar.Wpf.Views.Appointments.CalendarRibbonContextMenuType;

namespace OfficeSuite.Calendar.Wpf.Windows.Appointments
{
    public partial class AppointmentViewerWindow : AppointmentWindowBase
    {
        public AppointmentViewerWindow(
            ILocalizationService localizationService,
            ILogger logger,
            IAppointmentEditorAnalyticsService analytics,
            CalendarEvent calendarEvent)
            : base(localizationService, logger, analytics)
        {
            InitializeComponent();

            // This must follow InitializeComponent, which is what assigns the named ribbon bar
            // field from the XAML.
            calendarRibbonBarView.ContextMenuItemOpened += CalendarRibbonBarView_ContextMenuItemOpened;
        }

        private void CalendarRibbonBarView_ContextMenuItemOpened(object sender, CalendarRibbonContextMenuType menu)
        {
            if (menu == CalendarRibbonContextMenuType.GoToWebpage)
            {
                // The refresh runs in the background and is not awaited, and Forget gets its
                // logger from the service locator.
                AppointmentView.htmlEditor.RaiseCanExecuteLinkCommandsAsync().Forget(ServiceLocator.Current.GetInstance<Framework.ILogger>());
            }
        }
    }
}
