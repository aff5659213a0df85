using QuareFen;
using OfficeSuite.Calendar.Wpf.Analytics;
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Calendar.Wpf.Views.Appointments;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Calendar.Wpf.Windows.Appointments
{
	public partial class AppointmentCreatorWindow : AppointmentWindowBase
	{
		/// <summary>
		/// The base class handles the save prompt on close, meeting-cancel analytics and the
		/// compose-mail command.
		/// </summary>
		public AppointmentCreatorWindow(ILocalizationService localizationService, OfficeSuite.Framework.ILogger logger, IAppointmentEditorAnalyticsService analytics)
			: base(localizationService, logger, analytics)
		{
			InitializeComponent();

			// listen here to the 'Insert' context menu item opened, to make a check if there is a link copied to paste
			calendarRibbonBarView.ContextMenuItemOpened += CalendarRibbonBarView_ContextMenuItemOpened;
		}

		/// <summary>
		/// Only the Insert menu triggers the clipboard check; the task is not awaited, so the menu
		/// opens without waiting for it.
		/// </summary>
		private void CalendarRibbonBarView_ContextMenuItemOpened(object sender, CalendarRibbonContextMenuType menu)
		{
			if (menu == CalendarRibbonContextMenuType.Insert)
			{
				// check if the link is on the clipboard, and enable LinkInsert button
				AppointmentView.htmlEditor.RaiseCanExecuteLinkCommandsAsync().Forget(CommonServiceLocator.ServiceLocator.Current.GetInstance<OfficeSuite.Framework.ILogger>());
			}
		}
	}
}
