/*
 * Exposes the mail app's services and view models by resolving them from the global
 * `ServiceLocator`, with no fields of its own. Every property resolves again on each read, so
 * whether callers share one object or get a new one depends on how the container registered that
 * type. Several properties resolve a narrower or concrete type but return it through a broader
 * interface or base class. A few properties give one shared interface to the mail viewer, mail
 * editor and signature editor.
 */
using MiraLor;
using MiraLor.Localization;
using GalreRex.Framework;
using GalreRex.Mail.Cef;
using GalreRex.Mail.Common.Interfaces;
using GalreRex.Mail.Core;
using GalreRex.Mail.SignatureEditor;
using GalreRex.Mail.Wpf.Controls.HtmlEditing;
using GalreRex.Mail.Wpf.Controls.TreeView;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.Core.DragAndDrop;
using GalreRex.Mail.Wpf.ViewModels;
using GalreRex.Mail.Wpf.ViewModels.AccountSetup;
using GalreRex.Mail.Wpf.ViewModels.FileMenu;
using GalreRex.Mail.Wpf.Windows.Services;
using GalreRex.Organizer.Configuration;
using GalreRex.Organizer.Storage.Repository;
using CefSharp;
using System;
using System.Reactive.Subjects;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using GalreRex.Mail.MailEditor;
using GalreRex.Mail.MailViewer;
using GalreRex.Mail.Wpf.Extensions;

using ViewModelBase = GalaSoft.MvvmLight.ViewModelBase;
using GalreRex.DesktopNotifications;

namespace GalreRex.Mail.Wpf
{
    public class AppServiceLocator : IAppServiceLocator
    {
        /// <summary>
        /// Dereferences `ServiceLocator.Current` on every call, so startup code must set the
        /// locator provider before any property here is read.
        /// </summary>
        private static T GetInstance<T>()
        {
            return ServiceLocator.Current.GetInstance<T>();
        }
        /// <summary>
        /// Keyed overload that selects a registration by name as well as type; used below to pick
        /// one specific `DataFormat`.
        /// </summary>
        private static T GetInstance<T>(string name )
        {
            return ServiceLocator.Current.GetInstance<T>(name);
        }
        /// <summary>
        /// Nothing is cached, so reading a property twice may give two objects unless the type is
        /// registered as a single instance.
        /// </summary>
        public ILogger Logger => GetInstance<ILogger>();
        public IGlobalCommands GlobalCommands => GetInstance<IGlobalCommands>();
        public IMessageBroker MessageBroker => GetInstance<IMessageBroker>();
        public ShellViewModel ShellViewModel => GetInstance<ShellViewModel>();
        public IUserManager UserManager => GetInstance<IUserManager>();

        /// <summary>
        /// Static, unlike the interface members, so it can be read without an `AppServiceLocator`
        /// instance.
        /// </summary>
        public static IGoPremiumWindowService GoPremiumWindowService => GetInstance<IGoPremiumWindowService>();

        /// <summary>
        /// Resolves the viewer-specific interface but returns it as `IRequestContextManager`, so
        /// the viewer, editor and signature editor each get their own registration while callers
        /// see one common type.
        /// </summary>
        public IRequestContextManager MailViewerRequestContextManager => GetInstance<IMailViewerRequestContextManager>();
        /// <summary>
        /// The viewer, editor and signature editor request handlers all resolve the concrete
        /// `RequestHandler`; whether they share one object depends on its container lifetime.
        /// </summary>
        public IRequestHandler MailViewerRequestHandler => GetInstance<RequestHandler>();
        /// <summary>
        /// Fully qualified because the viewer and editor context menu classes come from different
        /// namespaces.
        /// </summary>
        public IBrowserContextMenu MailViewerContextMenu => GetInstance<GalreRex.Mail.Wpf.Controls.HtmlEditing.MailViewerContextMenu>();

        public IRequestHandler MailEditorRequestHandler => GetInstance<RequestHandler>();
        public IBrowserContextMenu MailEditorContextMenu => GetInstance<GalreRex.Mail.Core.MailEditorContextMenu>();
        public IRequestContextManager MailEditorRequestContextManager => GetInstance<IMailEditorRequestContextManager>();

        public IRequestContextManager SignatureEditorRequestContextManager => GetInstance<ISignatureEditorRequestContextManager>();
        public IRequestHandler SignatureEditorRequestHandler => GetInstance<RequestHandler>();

        public IGlobalSettings Settings => GetInstance<IGlobalSettings>();
        public ViewModelBase EmailListViewModel => GetInstance<EmailListViewModel>();
        public MailMenuBarViewModel MailMenuBarViewModel => GetInstance<MailMenuBarViewModel>();
        public ViewModelBase MailFoldersTreeViewModel => GetInstance<MailFoldersTreeViewModel>();
        public ViewModelBase StatusBarViewModel => GetInstance<StatusBarViewModel>();
        public ViewModelBase MailDetailsViewModel => GetInstance<MailDetailsViewModel>();
        public ViewModelBase AccountWizardViewModel => GetInstance<AccountWizardViewModel>();
        public ViewModelBase FileMenuViewModel => GetInstance<GalreRex.Mail.Wpf.ViewModels.FileMenuViewModel>();
        /// <summary>
        /// This returns the MiraLor view model base, not the MVVM Light base that the other view
        /// models above use.
        /// </summary>
        public MiraLor.ViewModelBase PrintViewModel => GetInstance<PrintViewModel>();

        public MiraLor.ViewModelBase PrintSettingsViewModel => GetInstance<PrintViewModel>();

        public ViewModelBase ComposeEmailViewModel => GetInstance<ComposeEmailViewModel>();
        public ViewModelBase ActivitiesViewModel => GetInstance<ActivitiesViewModel>();

        public AccountSettingsViewModel AccountSettingsViewModel => GetInstance<AccountSettingsViewModel>();
        public MailSettingsViewModel MailSettingsViewModel => GetInstance<MailSettingsViewModel>();
        public InfoDialogViewModel InfoDialogViewModel => GetInstance<InfoDialogViewModel>();
        public ShortcutsViewModel ShortcutsViewModel => GetInstance<ShortcutsViewModel>();
        public ViewModelBase ChangeLoginViewModel => GetInstance<ChangeLoginViewModel>();
        public ViewModelBase ChangeGmailLoginViewModel => GetInstance<ChangeGmailLoginViewModel>();
        public ILocalization Localization => GetInstance<ILocalization>();
        /// <summary>
        /// Publishers and subscribers see the same tree events only if this `Subject` is registered
        /// as a single instance, because each read resolves it again.
        /// </summary>
        public Subject<TreeEventArgs> TreeObservable => GetInstance<Subject<TreeEventArgs>>();
        /// <summary>
        /// Returns a factory delegate rather than a notification, so callers can invoke it to
        /// obtain a notification each time they need one.
        /// </summary>
        public Func<IDesktopNotification> DesktopNotificationFactory => GetInstance<Func<IDesktopNotification>>();

        public ILayoutSettings LayoutSettings => GetInstance<ILayoutSettings>();
        public MailViewerViewModel MailViewerViewModel => GetInstance<MailViewerViewModel>();
        /// <summary>
        /// The string must match the key used when the `DataFormat` was registered, or the lookup
        /// finds a different registration or none.
        /// </summary>
        public DataFormat MailMessageDataObjectFormat => GetInstance<DataFormat>("MailMessageDataObjectFormat");

        public IMailViewerWindowService MailViewerWindowService => GetInstance<IMailViewerWindowService>();
        public IComposeWindowService ComposeWindowService => GetInstance<IComposeWindowService>();

        /// <summary>
        /// Returns whatever is registered for `IAsyncDataObjectFactory`.
        /// </summary>
        public IAsyncDataObjectFactory VirtualFileDataObjectFactory => GetInstance<IAsyncDataObjectFactory>();
    }
}
