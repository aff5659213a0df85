/*
 * A central lookup that exposes view models, command sets, settings, localization, logging,
 * messaging and browser editor hooks through read-only properties. Many view models are typed only
 * as ViewModelBase, so callers see just the base type. The two print view models use the
 * ViewModelBase from the MiraLor namespace instead of the MvvmLight one.
 */
using CefSharp;
using GalaSoft.MvvmLight;
using GalreRex.Framework;
using GalreRex.Mail.Common.Interfaces;
using GalreRex.Mail.Core;
using GalreRex.Mail.Cef;
using GalreRex.Mail.Wpf.Commands;
using GalreRex.Mail.Wpf.Controls.TreeView;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.Extensions;
using GalreRex.Mail.Wpf.ViewModels;
using GalreRex.Mail.Wpf.ViewModels.FileMenu;
using GalreRex.Organizer.Configuration;
using System.Reactive.Subjects;
using MiraLor.Localization;

namespace GalreRex.Mail.Wpf
{
    public interface IAppServiceLocator
    {
        AccountSettingsViewModel AccountSettingsViewModel { get; }
        ViewModelBase AccountWizardViewModel { get; }
        ViewModelBase ActivitiesViewModel { get; }
        ViewModelBase ChangeLoginViewModel { get; }
        ViewModelBase ComposeEmailViewModel { get; }
        ViewModelBase EmailListViewModel { get; }
        ViewModelBase FileMenuViewModel { get; }
        InfoDialogViewModel InfoDialogViewModel { get; }
        IGlobalCommands GlobalCommands { get; }
        ILocalization Localization { get; }
        ILogger Logger { get; }
        ViewModelBase MailDetailsViewModel { get; }
        /// <summary>
        /// Each browser surface gets its own request context manager and request handler. The
        /// signature editor has no context menu entry, unlike the mail editor and the mail viewer.
        /// </summary>
        IBrowserContextMenu MailEditorContextMenu { get; }
        IRequestContextManager MailEditorRequestContextManager { get; }
        IRequestHandler MailEditorRequestHandler { get; }
        ViewModelBase MailFoldersTreeViewModel { get; }
        MailMenuBarViewModel MailMenuBarViewModel { get; }
        MailSettingsViewModel MailSettingsViewModel { get; }
        IBrowserContextMenu MailViewerContextMenu { get; }
        IRequestContextManager MailViewerRequestContextManager { get; }
        IRequestHandler MailViewerRequestHandler { get; }
        IMessageBroker MessageBroker { get; }
        ILayoutSettings LayoutSettings { get; }
        MiraLor.ViewModelBase PrintSettingsViewModel { get; }
        MiraLor.ViewModelBase PrintViewModel { get; }
        IGlobalSettings Settings { get; }
        ShellViewModel ShellViewModel { get; }
        ShortcutsViewModel ShortcutsViewModel { get; }
        IRequestContextManager SignatureEditorRequestContextManager { get; }
        IRequestHandler SignatureEditorRequestHandler { get; }
        ViewModelBase StatusBarViewModel { get; }
        /// <summary>
        /// TreeObservable is a Reactive Subject, so anyone holding it can both publish tree events
        /// and subscribe to them.
        /// </summary>
        Subject<TreeEventArgs> TreeObservable { get; }
        IUserManager UserManager { get; }
    }
}
