/*
 * Exposes the application's services and view models as read-only properties, each of which
 * resolves its value through the inherited GetInstance lookup at the moment it is read; nothing is
 * cached in this class. Most properties are resolved by type alone, while the two tree subjects
 * and the two grid-view settings are resolved by a string key, so several registrations of one
 * type can coexist. Some properties widen the resolved object to an interface or base type such as
 * BindableBase, ViewModelBase or IRequestHandler. Whether two reads return the same object is
 * decided by GetInstance, not by this class.
 */
using System.Reactive.Subjects;
using System.Windows;
using CefSharp;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Wpf.Controls.Browser;
using OfficeSuite.Calendar.Wpf.DragDrop;
using OfficeSuite.Calendar.Wpf.Popups.Contracts;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Cef.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.MailViewer;
using OfficeSuite.Mail.Wpf.Controls.Browser;
using OfficeSuite.Mail.Wpf.Core.DragAndDrop;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Mail.Wpf.Windows.Services;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;
using OfficeSuite.Organizer.App.Windows.Services;
using OfficeSuite.Organizer.App.Wizard.ViewModels;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Controls.Browser;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using OfficeSuite.Framework.Wpf;
using Prism.Mvvm;
using MiraLor;
using MiraLor.Localization;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

namespace OfficeSuite.Organizer.App
{
    /// <summary>
    /// Takes its lookups from MiraLor's CommonServiceLocator and only adds typed shortcuts over
    /// them.
    /// </summary>
    public class AppServiceLocator : MiraLor.CommonServiceLocator
    {
        public OfficeSuite.Framework.ILogger Logger => GetInstance<OfficeSuite.Framework.ILogger>();
        public Organizer.Wpf.Core.IGlobalCommands GlobalCommands => GetInstance<Organizer.Wpf.Core.IGlobalCommands>();

        /// <summary>
        /// Shell view models are returned with their concrete types, unlike the BindableBase-typed
        /// properties below, so callers can reach their specific members.
        /// </summary>
        public MailShellViewModel MailShellViewModel => GetInstance<MailShellViewModel>();
        public CalendarShellViewModel CalendarShellViewModel => GetInstance<CalendarShellViewModel>();

        public IUserManager UserManager => GetInstance<IUserManager>();

        /// <summary>
        /// Static unlike its neighbours, so it can be read without an instance; this compiles only
        /// because GetInstance is static on the base class, which means every property here shares
        /// the same lookup.
        /// </summary>
        public static IGoPremiumWindowService GoPremiumWindowService => GetInstance<IGoPremiumWindowService>();
        public CefSharp.IRequestHandler MailViewerRequestHandler => GetInstance<MailViewerRequestHandler>();
        /// <summary>
        /// The mail editor, calendar editor and signature editor handlers all resolve the same
        /// RequestHandler type, while the viewer uses its own MailViewerRequestHandler; all are
        /// exposed as CefSharp's IRequestHandler.
        /// </summary>
        public CefSharp.IRequestHandler MailEditorRequestHandler => GetInstance<RequestHandler>();
        public CefSharp.IRequestHandler CalendarEditorRequestHandler => GetInstance<RequestHandler>();

        public IBrowserContextMenuViewModelFactory MailEditorContextMenuViewModelFactory => 
            GetInstance<MailEditorContextMenuViewModelFactory>();
        public IBrowserContextMenuViewModelFactory SignatureEditorContextMenuViewModelFactory => 
            GetInstance<SignatureEditorContextMenuViewModelFactory>();

        public IBrowserContextMenuViewModelFactory MailViewerContextMenuViewModelFactory => GetInstance<MailViewerContextMenuViewModelFactory>();
        public IBrowserContextMenuViewModelFactory EventEditorContextMenuViewModelFactory =>
            GetInstance<EventEditorContextMenuViewModelFactory>();
        public CefSharp.IRequestHandler SignatureEditorRequestHandler => GetInstance<RequestHandler>();
        public IGlobalSettings Settings => GetInstance<IGlobalSettings>();
        public MainLayoutMailListViewModel EmailListViewModel => GetInstance<MainLayoutMailListViewModel>();
        public MailMenuBarViewModel MailMenuBarViewModel => GetInstance<MailMenuBarViewModel>();
        /// <summary>
        /// Typed as BindableBase rather than the concrete view model, so consumers of this property
        /// see only the base type's members; the resolution itself still asks for
        /// MailFoldersTreeViewModel.
        /// </summary>
        public BindableBase MailFoldersTreeViewModel => GetInstance<MailFoldersTreeViewModel>();
        public BindableBase StatusBarViewModel => GetInstance<MailStatusBarViewModel>();
        public BindableBase MailDetailsViewModel => GetInstance<MailDetailsViewModel>();
        public BindableBase ApplicationViewModel => GetInstance<ApplicationViewModel>();
        public BindableBase FileMenuViewModel => GetInstance<FileMenuViewModel>();

        public ViewModelBase PrintViewModel => GetInstance<PrintViewModel>();
        public ViewModelBase PrintSettingsViewModel => GetInstance<PrintViewModel>();

        public BindableBase ComposeEmailViewModel => GetInstance<ComposeEmailViewModel>();

        public BindableBase AppointmentViewModel => GetInstance<AppointmentViewModel>();
        public AccountSettingsViewModel AccountSettingsViewModel => GetInstance<AccountSettingsViewModel>();
        public InfoDialogViewModel InfoDialogViewModel => GetInstance<InfoDialogViewModel>();
        public ShortcutsViewModel ShortcutsViewModel => GetInstance<ShortcutsViewModel>();
        public ILocalization Localization => GetInstance<ILocalization>();

        /// <summary>
        /// Keyed lookup: the key is the enum member's name, so this asks for the Subject registered
        /// under "Mail" and the next line for the one under "Calendar"; both share the type
        /// Subject&lt;TreeEventArgs&gt;.
        /// </summary>
        public Subject<TreeEventArgs> MailTreeObservable => GetInstance<Subject<TreeEventArgs>>(AccountType.Mail.ToString());
        public Subject<TreeEventArgs> CalendarTreeObservable => GetInstance<Subject<TreeEventArgs>>(AccountType.Calendar.ToString());

        /// <summary>
        /// Returns the factory delegate itself, not a notifier; each caller invokes it to obtain an
        /// IDesktopNotifier when needed.
        /// </summary>
        public System.Func<OfficeSuite.DesktopNotifications.IDesktopNotifier> DesktopNotificationFactory =>
            GetInstance<System.Func<OfficeSuite.DesktopNotifications.IDesktopNotifier>>();

        public ILayoutSettings LayoutSettings => GetInstance<ILayoutSettings>();

        public MailViewerViewModel MailViewerViewModel => GetInstance<MailViewerViewModel>();

        /// <summary>
        /// Built here rather than resolved: every read constructs a new DataFormat from the name
        /// and id held by OrganizerDataFormats.MailMessageListData.
        /// </summary>
        public DataFormat MailMessageDataObjectFormat =>
            new DataFormat(OfficeSuite.Organizer.Common.OrganizerDataFormats.MailMessageListData.Name,
                OfficeSuite.Organizer.Common.OrganizerDataFormats.MailMessageListData.Id);

        public IMailViewerWindowService MailViewerWindowService => GetInstance<IMailViewerWindowService>();

        public IComposeWindowService ComposeWindowService => GetInstance<IComposeWindowService>();
        public IAsyncDataObjectFactory VirtualFileDataObjectFactory => GetInstance<IAsyncDataObjectFactory>();
        public IClipboard Clipboard => GetInstance<IClipboard>();
        public IDateTimeFormatterService DateTimeFormatter => GetInstance<IDateTimeFormatterService>();
        public IAppointmentWindowFactoryService AppointmentWindowFactoryService => GetInstance<IAppointmentWindowFactoryService>();

        /// <summary>
        /// Resolved by the closed generic type, so a registration for IScheduleViewDataSource of
        /// any other item type would not be returned here.
        /// </summary>
        public IScheduleViewDataSource<CalendarAppointment> ScheduleViewDataSource =>
            GetInstance<IScheduleViewDataSource<CalendarAppointment>>();

        public ILocalizationService LocalizationService => GetInstance<ILocalizationService>();
        public LanguageSettingsViewModel LanguageSettingsViewModel => GetInstance<LanguageSettingsViewModel>();
        public MailMessagesDragHandler MailMessagesDragHandler => GetInstance<MailMessagesDragHandler>();

        public IAppointmentDataEditorService AppointmentDataEditorService => GetInstance<IAppointmentDataEditorService>();
        public IAppointmentDataRemoverService AppointmentDataRemoverService => GetInstance<IAppointmentDataRemoverService>();
        public ICalendarAppointmentDialogService CalendarAppointmentDialogService => GetInstance<ICalendarAppointmentDialogService>();
        public IMailCompositionService MailCompositionService => GetInstance<IMailCompositionService>();
        public IDatasetSerializer DatasetSerializer => GetInstance<IDatasetSerializer>();
        
        public IHtmlEditorDialogService HtmlEditorDialogService => GetInstance<IHtmlEditorDialogService>();

        public IAddressbookWindowService AddressbookWindowService => GetInstance<IAddressbookWindowService>();
        public IContactWindowService ContactWindowService => GetInstance<IContactWindowService>();

        /// <summary>
        /// Resolves a Func factory and invokes it immediately, so each read of this property runs
        /// the factory once and returns its result.
        /// </summary>
        public AccountWizardMainViewModel AccountWizardMainViewModel => GetInstance<System.Func<AccountWizardMainViewModel>>()();
        public IAccountWizardWindowFactory AccountWizardWindowFactory => GetInstance<IAccountWizardWindowFactory>();
        public ActivitiesViewModel ActivitiesViewModel => GetInstance<ActivitiesViewModel>();
        public IGroupWindowService GroupWindowService => GetInstance<IGroupWindowService>();

        public ICalendarPopupService CalendarPopupService => GetInstance<ICalendarPopupService>();
        public CalendarScheduleViewModel CalendarScheduleViewModel => GetInstance<CalendarScheduleViewModel>();
        public IEventPriorityService EventPriorityService => GetInstance<IEventPriorityService>();
        /// <summary>
        /// Asks for ICalendarApplication but returns it as the Organizer IApplication, which relies
        /// on the calendar interface being convertible to the organizer one.
        /// </summary>
        public OfficeSuite.Organizer.Core.IApplication Application => GetInstance<OfficeSuite.Calendar.Core.ICalendarApplication>();
        /// <summary>
        /// Both grid-view settings share the IGridViewSettings type and are told apart by key,
        /// which is the property's own name through nameof; renaming either property changes the
        /// key it looks up.
        /// </summary>
        public IGridViewSettings MailGridViewSettings => GetInstance<IGridViewSettings>(nameof(MailGridViewSettings));
        public IGridViewSettings CalendarGridViewSettings => GetInstance<IGridViewSettings>(nameof(CalendarGridViewSettings));

        public CalendarAppointmentDragHandler CalendarAppointmentDragHandler => GetInstance<CalendarAppointmentDragHandler>();
    }
}
