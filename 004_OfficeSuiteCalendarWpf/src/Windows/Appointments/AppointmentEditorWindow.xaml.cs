/*
 * Code-behind for the appointment editor window: it loads its XAML, listens to the ribbon bar's
 * context-menu event, and when the go-to-webpage menu opens it asks the HTML editor to refresh its
 * link commands.
 */
using System.Windows.Controls;
using CommonServiceLocator;
using OfficeSuite.Calendar.Wpf.Analytics;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using CalendarRibbonBarView = OfficeSuite.Calendar.Wpf.Views.Appointments.AppointmentRibbonBarView;
using CalendarRibbonContextMenuType = OfficeSuite.Calendar.Wpf.Views.Appointments.CalendarRibbonContextMenuType;

namespace OfficeSuite.Calendar.Wpf.Windows.Appointments
{
    public partial class AppointmentEditorWindow : AppointmentWindowBase
    {
        public AppointmentEditorWindow(
            ILocalizationService localizationService,
            ILogger logger,
            IAppointmentEditorAnalyticsService analytics)
            : base(localizationService, logger, analytics)
        {
            InitializeComponent();

            // Subscribed after InitializeComponent, because the named ribbon bar field is only
            // assigned once the XAML has loaded.
            calendarRibbonBarView.ContextMenuItemOpened += CalendarRibbonBarView_ContextMenuItemOpened;
        }

        private void CalendarRibbonBarView_ContextMenuItemOpened(object sender, CalendarRibbonContextMenuType menu)
        {
            if (menu == CalendarRibbonContextMenuType.GoToWebpage)
            {
                // The refresh is started without awaiting, and Forget gets a logger from the
                // global service locator rather than the injected one.
                AppointmentView.htmlEditor.RaiseCanExecuteLinkCommandsAsync().Forget(ServiceLocator.Current.GetInstance<Framework.ILogger>());
            }
        }
    }
}
