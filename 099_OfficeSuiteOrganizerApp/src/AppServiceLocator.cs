/*
 * Exposes the application's services and view models as read-only properties. Each property asks
 * the base CommonServiceLocator's GetInstance for the registered object at the moment it is read,
 * so nothing is cached here, and whether two reads return the same object depends on how the type
 * was registered. Several properties return a narrower type than the one they resolve, such as
 * BindableBase, ViewModelBase, IRequestHandler or IApplication, so callers see only that surface.
 * A few lookups pass a string key to choose between registrations of the same type, and the two
 * wizard view models go through a registered Func factory instead; the mail drag-and-drop
 * DataFormat is the one value built here rather than resolved.
 */
using CefSharp;
using QuareFen;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Wpf.DragDrop;
using OfficeSuite.Calendar.Wpf.Popups.Contracts;
using OfficeSuite.Calendar.Wpf.ScheduleView.ViewModels;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Contacts.Wpf.ViewModels;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Cef.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.MailViewer;
using OfficeSuite.Mail.Wpf.Core.DragAndDrop;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Mail.Wpf.Windows.Services;
using OfficeSuite.Organizer.App.ImportWizard.ViewModels;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;
using OfficeSuite.Organizer.App.Wizard.ViewModels;
using OfficeSuite.Organizer.App.Windows.Services;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.DesktopNotifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using Prism.Mvvm;
using System;
using System.Reactive.Subjects;
using System.Windows;

namespace OfficeSuite.Organizer.App
{
	/// <summary>
	/// Every member is a getter with no backing field, so each type a property asks for must be
	/// registered in the container before that property is read.
	/// </summary>
	public class AppServiceLocator : CommonServiceLocator
	{
		public ILogger Logger
		{
			get => GetInstance<ILogger>();
		}

		public IGlobalCommands GlobalCommands
		{
			get => GetInstance<IGlobalCommands>();
		}

		// Mail
		public MailShellViewModel MailShellViewModel
		{
			get => GetInstance<MailShellViewModel>();
		}

		// Calendar
		public CalendarShellViewModel CalendarShellViewModel
		{
			get => GetInstance<CalendarShellViewModel>();
		}

		// Contacts
		public ContactsShellViewModel ContactsShellViewModel
		{
			get => GetInstance<ContactsShellViewModel>();
		}

		public IUserManager UserManager
		{
			get => GetInstance<IUserManager>();
		}

		// Cef
		public IRequestHandler MailViewerRequestHandler
		{
			// Resolves the concrete MailViewerRequestHandler type but hands it out as CefSharp's
			// IRequestHandler, unlike the three editor handlers below, which share the
			// RequestHandler registration.
			get => GetInstance<MailViewerRequestHandler>();
		}

		public IRequestHandler MailEditorRequestHandler
		{
			// The mail, calendar and signature editors all resolve the same RequestHandler
			// registration; whether they get one shared instance or separate ones depends on that
			// registration's lifetime in the container.
			get => GetInstance<RequestHandler>();
		}

		public IRequestHandler CalendarEditorRequestHandler
		{
			get => GetInstance<RequestHandler>();
		}

		public IRequestHandler SignatureEditorRequestHandler
		{
			get => GetInstance<RequestHandler>();
		}

		public IGlobalSettings Settings
		{
			get => GetInstance<IGlobalSettings>();
		}

		public MailMenuBarViewModel MailMenuBarViewModel
		{
			get => GetInstance<MailMenuBarViewModel>();
		}

		/// <summary>
		/// Resolves the concrete tree view model but returns it as Prism's BindableBase, so callers
		/// reach only BindableBase members without a cast.
		/// </summary>
		public BindableBase MailFoldersTreeViewModel
		{
			get => GetInstance<MailFoldersTreeViewModel>();
		}

		public BindableBase MailDetailsViewModel
		{
			get => GetInstance<MailDetailsViewModel>();
		}

		public BindableBase ApplicationViewModel
		{
			get => GetInstance<ApplicationViewModel>();
		}

		public BindableBase FileMenuViewModel
		{
			get => GetInstance<FileMenuViewModel>();
		}

		public ViewModelBase PrintViewModel
		{
			get => GetInstance<PrintViewModel>();
		}

		public ViewModelBase PrintSettingsViewModel
		{
			get => GetInstance<PrintViewModel>();
		}

		public BindableBase ComposeEmailViewModel
		{
			get => GetInstance<ComposeEmailViewModel>();
		}

		public BindableBase AppointmentViewModel
		{
			get => GetInstance<AppointmentViewModel>();
		}

		public AccountSettingsViewModel AccountSettingsViewModel
		{
			get => GetInstance<AccountSettingsViewModel>();
		}

		public InfoDialogViewModel InfoDialogViewModel
		{
			get => GetInstance<InfoDialogViewModel>();
		}

		public ShortcutsViewModel ShortcutsViewModel
		{
			get => GetInstance<ShortcutsViewModel>();
		}

		public Subject<TreeEventArgs> MailTreeObservable
		{
			// Named lookup whose key is the enum member's name, "Mail" here, so the subject must
			// be registered under that exact string; the calendar property below picks a separate
			// subject the same way with "Calendar".
			get => GetInstance<Subject<TreeEventArgs>>(AccountType.Mail.ToString());
		}

		public Subject<TreeEventArgs> CalendarTreeObservable
		{
			get => GetInstance<Subject<TreeEventArgs>>(AccountType.Calendar.ToString());
		}
		public IDesktopNotifier DesktopNotifier => GetInstance<IDesktopNotifier>();

		public ILayoutSettings LayoutSettings
		{
			get => GetInstance<ILayoutSettings>();
		}

		public MailViewerViewModel MailViewerViewModel
		{
			get => GetInstance<MailViewerViewModel>();
		}

		/// <summary>
		/// Builds a new DataFormat on every read from the name and id of
		/// OrganizerDataFormats.MailMessageListData instead of resolving one, so two reads return
		/// distinct objects carrying the same name and id.
		/// </summary>
		public DataFormat MailMessageDataObjectFormat => new DataFormat(OrganizerDataFormats.MailMessageListData.Name, OrganizerDataFormats.MailMessageListData.Id);

		public IMailViewerWindowService MailViewerWindowService
		{
			get => GetInstance<IMailViewerWindowService>();
		}

		public IComposeWindowService ComposeWindowService
		{
			get => GetInstance<IComposeWindowService>();
		}

		public IAsyncDataObjectFactory VirtualFileDataObjectFactory
		{
			get => GetInstance<IAsyncDataObjectFactory>();
		}

		public IClipboard Clipboard
		{
			get => GetInstance<IClipboard>();
		}

		public IDateTimeFormatterService DateTimeFormatter
		{
			get => GetInstance<IDateTimeFormatterService>();
		}

		// Calendar
		public IAppointmentWindowFactoryService AppointmentWindowFactoryService
		{
			get => GetInstance<IAppointmentWindowFactoryService>();
		}

		public ILocalizationService LocalizationService
		{
			get => GetInstance<ILocalizationService>();
		}

		public MailMessagesDragHandler MailMessagesDragHandler
		{
			get => GetInstance<MailMessagesDragHandler>();
		}

		public IAppointmentDataEditorService AppointmentDataEditorService => GetInstance<IAppointmentDataEditorService>();

		public IAppointmentDataRemoverService AppointmentDataRemoverService => GetInstance<IAppointmentDataRemoverService>();

		public ICalendarAppointmentDialogService CalendarAppointmentDialogService
		{
			get => GetInstance<ICalendarAppointmentDialogService>();
		}

		public IMailCompositionService MailCompositionService
		{
			get => GetInstance<IMailCompositionService>();
		}

		public IDatasetSerializer DatasetSerializer
		{
			get => GetInstance<IDatasetSerializer>();
		}

		public IHtmlEditorDialogService HtmlEditorDialogService
		{
			get => GetInstance<IHtmlEditorDialogService>();
		}

		// Contacts
		public IAddressbookWindowService AddressbookWindowService
		{
			get => GetInstance<IAddressbookWindowService>();
		}

		public IContactWindowService ContactWindowService
		{
			get => GetInstance<IContactWindowService>();
		}

		// Wizard
		public AccountWizardMainViewModel AccountWizardMainViewModel
		{
			// Resolves a Func factory and invokes it on every read, so each access runs the
			// factory again; keep the returned view model in a local rather than reading this
			// property twice when the same one is needed.
			get => GetInstance<Func<AccountWizardMainViewModel>>().Invoke();
		}

		public IAccountWizardWindowFactory AccountWizardWindowFactory
		{
			get => GetInstance<IAccountWizardWindowFactory>();
		}

		public ActivitiesViewModel ActivitiesViewModel
		{
			get => GetInstance<ActivitiesViewModel>();
		}

		public IGroupWindowService GroupWindowService
		{
			get => GetInstance<IGroupWindowService>();
		}

		public ICalendarPopupService CalendarPopupService
			=> GetInstance<ICalendarPopupService>();

		public ScheduleViewModel2 CalendarScheduleViewModel2 => GetInstance<ScheduleViewModel2>();

		public IEventPriorityService EventPriorityService
			=> GetInstance<IEventPriorityService>();

		/// <summary>
		/// Looks up the ICalendarApplication registration and returns it through the more general
		/// IApplication type, so the calendar registration is what callers receive.
		/// </summary>
		public IApplication Application => GetInstance<ICalendarApplication>();

		public IGridViewSettings MailGridViewSettings
		{
			// The key comes from nameof, so it is "MailGridViewSettings"; renaming this property
			// changes the key and breaks the lookup unless the registration is renamed to match.
			get => GetInstance<IGridViewSettings>(nameof(MailGridViewSettings));
		}

		public IGridViewSettings CalendarGridViewSettings
		{
			// Same nameof scheme with the key "CalendarGridViewSettings", selecting a separate
			// IGridViewSettings registration.
			get => GetInstance<IGridViewSettings>(nameof(CalendarGridViewSettings));
		}

		public CalendarAppointmentDragHandler CalendarAppointmentDragHandler => GetInstance<CalendarAppointmentDragHandler>();

		// Account Migration
		public IAccountMigrationWindowService AccountMigrationWindowService
		{
			get => GetInstance<IAccountMigrationWindowService>();
		}

		// Import Wizard
		public IImportWizardWindowFactory ImportWizardWindowFactory
		{
			get => GetInstance<IImportWizardWindowFactory>();
		}

		public ImportWizardMainViewModel ImportWizardMainViewModel
		{
			// Same factory pattern as the account wizard: every read calls the registered Func
			// again.
			get => GetInstance<Func<ImportWizardMainViewModel>>().Invoke();
		}

		public OnlineMeetingViewModel OnlineMeetingViewModel
		{
			get => GetInstance<OnlineMeetingViewModel>();
		}

		public IMailMessageAdditionalHeadersProvider MailMessageAdditionalHeadersProvider
		{
			get => GetInstance<IMailMessageAdditionalHeadersProvider>();
		}

		/// <summary>
		/// Each calendar event action (create, edit, remove, forward, propose a new time, reply)
		/// has its own interface and is resolved separately on every read.
		/// </summary>
		public ICalendarEventCreator CalendarEventCreator => GetInstance<ICalendarEventCreator>();
		public ICalendarEventEditor CalendarEventEditor => GetInstance<ICalendarEventEditor>();
		public ICalendarEventRemover CalendarEventRemover => GetInstance<ICalendarEventRemover>();
		public ICalendarEventForwarder CalendarEventForwarder => GetInstance<ICalendarEventForwarder>();

		public ICalendarEventNewTimeProposer CalendarEventNewTimeProposer => GetInstance<ICalendarEventNewTimeProposer>();

		public ICalendarEventReplier CalendarEventReplier => GetInstance<ICalendarEventReplier>();
	}
}
