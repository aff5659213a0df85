/*
 * View model for the file menu's Share page. It exposes three email-sharing commands: plain,
 * zipped, and as PDF. Each one closes the file menu and then runs the matching office routed
 * command against the main window. Enabled and visible states are worked out on every read from
 * the routed commands' CanExecute against the main window. The page is allowed only when plain
 * email sharing can execute.
 */
using MiraLor;
using MiraLor.AppMode;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using MiraLor.ResourceManagement;
using MiraLor.Utils.Analytics;
using MiraLor.ViewModels;
using Prism.Commands;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace MiraLor.Controls.FileMenuWindow.Share.ViewModels;

public class FileShareViewModel : FileMenuItem
{
    private const string ShareAutomationId = "ShareItem";
    private const string ShareTitleResourceKey = "miStartFileMenuShare";

    private readonly INavigationAnalyticsTracker navigationAnalyticsTracker;
    private DelegateCommand shareDocumentViaEmailCommand;
    private DelegateCommand shareZippedDocumentViaEmailCommand;
    private DelegateCommand shareDocumentAsPdfViaEmailCommand;

    public FileShareViewModel(IApplicationModeViewModel applicationMode, INavigationAnalyticsTracker navigationAnalyticsTracker)
        : base("Share", ShareAutomationId, ShareTitleResourceKey)
    {
        // Each command wraps a private method that forwards to one routed command through
        // ProcessCommand.
        shareDocumentViaEmailCommand = new DelegateCommand(ShareDocumentVaiEmailCommand);
        shareZippedDocumentViaEmailCommand = new DelegateCommand(ShareZippedDocumentViaEmail);
        shareDocumentAsPdfViaEmailCommand = new DelegateCommand(ShareDocumentAsPdfViaEmail);

        ApplicationMode = applicationMode;
        this.navigationAnalyticsTracker = navigationAnalyticsTracker;
    }

    public ICommand ShareDocumentViaEmailCommand => shareDocumentViaEmailCommand;
    public ICommand ShareZippedDocumentViaEmailCommand => shareZippedDocumentViaEmailCommand;
    public ICommand ShareDocumentAsPdfViaEmailCommand => shareDocumentAsPdfViaEmailCommand;

    /// <summary>
    /// These getters query CanExecute on every read. The empty setters let two-way bindings write
    /// without effect.
    /// </summary>
    public bool IsEnabledShareZipAndEmailDocument
    {
        get => OfficeCommandsBase.ShareZipAndEmailDocument.CanExecute(null, EldaNix.Current.MainWindow);
        set
        { }
    }

    public bool IsEnabledShareExportToPDFAndEmail
    {
        get => OfficeCommandsBase.ShareEmailDocumentAsPDF.CanExecute(null, EldaNix.Current.MainWindow);
        set
        { }
    }

    public bool IsEnabledShareAndEmailDocument
    {
        get => OfficeCommandsBase.ShareEmailDocument.CanExecute(null, EldaNix.Current.MainWindow);
        set
        { }
    }

    public bool IsVisibleExportToPDF
    {
        get
        {
            // When the main window's DataContext is an OfficeWindowViewModel, its
            // SupportsExportToPDF flag decides. Otherwise the ExportToPDF routed command's
            // CanExecute decides.
            return EldaNix.Current.MainWindow is FrameworkElement mainWindow
                && mainWindow.DataContext is OfficeWindowViewModel officeWindow
                ? officeWindow.SupportsExportToPDF
                : OfficeCommandsBase.ExportToPDF.CanExecute(null, EldaNix.Current.MainWindow);
        }
    }

    public override bool IsAllowed => OfficeCommandsBase.ShareEmailDocument.CanExecute(null, EldaNix.Current.MainWindow);
    public IApplicationModeViewModel ApplicationMode { get; }

    protected override void OnActivate()
    {
        base.OnActivate();
        navigationAnalyticsTracker.SetPageViewTab("FileMenu", "Share", "Share");
    }

    /// <summary>
    /// Builds a SaveDialog titled with the application name.
    /// </summary>
    private SaveDialog CreateSaveDialog()
    {
        return new SaveDialog()
        {
            Title = EldaNix.ApplicationName
        };
    }

    private void ShareDocumentAsPdfViaEmail()
    {
        ProcessCommand(OfficeCommandsBase.ShareEmailDocumentAsPDF);
    }


    private void ShareDocumentVaiEmailCommand()
    {
        ProcessCommand(OfficeCommandsBase.ShareEmailDocument);
    }

    private void ShareZippedDocumentViaEmail()
    {
        ProcessCommand(OfficeCommandsBase.ShareZipAndEmailDocument);
    }

    private void ProcessCommand(RoutedCommand command)
    {
        // Does nothing unless the main window is an MSWindow.
        if (EldaNix.Current.MainWindow is MSWindow msWindow)
        {
            // Closes the file menu first. The command is queued on the dispatcher rather than run
            // inline, so it runs after the current call returns.
            msWindow.ShowFileMenu(false, "Open");
            EldaNix.Current.Dispatcher.BeginInvoke(() => command.Execute(null, EldaNix.Current.MainWindow));
        }
    }
}
