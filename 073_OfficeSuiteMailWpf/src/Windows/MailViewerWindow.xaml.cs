/*
 * Shows a mail message in its own window, with a viewer view model from the service locator bound
 * to the given view context. When the window came from a file, loading queues a check on whether
 * the app is the default for that file's extension. If it is not, the app offers to become the
 * default, through a Windows 10 default-app dialog or, on older systems, a prompt that writes the
 * associations itself. The user's do-not-ask choice is written back to the application settings.
 * The new-window command starts a new mail from the viewed message's source account.
 */
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Core;
using Prism.Commands;
using MiraLor.Controls.Dialogs;
using MiraLor.Utils;
using QuareFen.Localization.Resources;
using QuareFen.Windows;
using QuareFen.Wpf.Windows;
using System;
using System.Windows;
using System.IO;

namespace OfficeSuite.Mail.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for MailViewerWindow.xaml
    /// </summary>
    public partial class MailViewerWindow : OfficeSuiteWindow
    {
        /// <summary>
        /// When this is null or has no SourceFileInfo, the load-time file association check is
        /// skipped entirely.
        /// </summary>
        private readonly MailViewerWindowContext windowContext;
        private IFileAssociationChecker fileAssociationChecker;

        public MailViewerWindow(
            MailViewContext context,
            MailViewerWindowContext windowContext,
            IFileAssociationChecker fileAssociationChecker)
        {
            InitializeComponent();
            this.windowContext = windowContext;
            // The same view context goes both to the viewer view and to the window's own view
            // model.
            this.emailViewerView.MailViewContext = context;
            var viewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<MailViewerViewModel>();
            viewModel.Context = context;
            this.DataContext = viewModel;
            this.fileAssociationChecker = fileAssociationChecker;

            this.Loaded += this.MailViewerWindow_Loaded;
            this.CreateComposeWindowCommand = new DelegateCommand(this.OnCreateComposeWindow) { IsActive = true };
        }

        public DelegateCommand CreateComposeWindowCommand { get; }

        private void MailViewerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The check runs as a queued dispatcher job instead of inside the Loaded handler, so
            // any dialog opens after that handler has returned.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
            if (this.windowContext != null && this.windowContext.SourceFileInfo != null)
            {
                // suppressPrompt starts from the stored setting, the verify method updates it
                // through ref, and it is stored back afterwards.
                bool suppressPrompt = this.windowContext.Application.Settings.DoNotAskSetDefaultFileAssociations;
                string fileExtension = Path.GetExtension(this.windowContext.SourceFileInfo.FullName);

                if (Windows10Detector.IsWindows10OrHigher())
                {
                    // Set the App ID depending on the deployment type.
                    string appId;
                    if (QuareFen.Windows.DeploymentTypeDetector.DeploymentType.IsPackage())
                    {
                        appId = "OfficeSuiteMail";
                    }
                    else
                    {
                        appId = "OfficeSuite Mail";
                    }

                    // The app id chosen above is passed on, together with the extension, to the
                    // default-app dialog.
                    VerifyFileAssociationsWin10(
                                fileExtension,
                                appId,
                                OfficeStrings.OSM_MailDefaultAppDialogTitle,
                                OfficeStrings.OSM_ConfigureFileAssociationsWin10,
                                ref suppressPrompt,
                                this);
                }
                else
                {
                    VerifyFileAssociations(
                                fileExtension,
                                InternationalStrings.MailApplicationName,
                                OfficeStrings.OSM_ConfigureFileAssociations,
                                ref suppressPrompt,
                                        this);
                    }

                // The setting is written back even when no dialog appeared; when the app is
                // already the default, the verify methods have reset it to false.
                this.windowContext.Application.Settings.DoNotAskSetDefaultFileAssociations = suppressPrompt;
                }
            });
        }

        /// <summary>
        /// When the app is already the default for the extension, the do-not-ask flag is cleared,
        /// so a later loss of the association prompts again. Otherwise, unless the prompt is
        /// suppressed, a Yes answer writes the associations, and the dialog's do-not-ask choice is
        /// kept whether the answer was Yes or No.
        /// </summary>
        public void VerifyFileAssociations(string fileExtension, string dialogTitle, string prompt, ref bool suppressPrompt, Window parent)
        {
            if (this.fileAssociationChecker.IsDefaultProgram(fileExtension))
            {
                suppressPrompt = false;
                return;
            }
            
            // Dialog that prompts for setting OfficeSuite as default app association
            if (!suppressPrompt)
            {
                PromptDialog dlg = new PromptDialog();
                dlg.Owner = parent;
                dlg.Title = dialogTitle;
                dlg.Message = prompt;

                // ShowDialog blocks until the prompt closes; only a true result counts as Yes, so
                // any other way of closing it acts like No.
                bool? isYes = dlg.ShowDialog();
                if (isYes == true)
                {
                    // Configure the Registry settings for OfficeSuite
                    try
                    {
                        // A failure while writing the associations is shown to the user, and the
                        // dialog's do-not-ask choice is then not stored.
                        FileAssociationsUtils.ConfigureAssocations();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(parent, ex.Message, dialogTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                suppressPrompt = dlg.DontAskAgain;
            }
        }

        /// <summary>
        /// Unlike VerifyFileAssociations, nothing is written here. The dialog gets the app id and
        /// extension, its return value is not read, and only its do-not-ask choice is kept.
        /// </summary>
        public void VerifyFileAssociationsWin10(string fileExtension, string appId, string dialogTitle, string prompt, ref bool suppressPrompt, Window parent)
        {
            if (this.fileAssociationChecker.IsDefaultProgram(fileExtension))
            {
                suppressPrompt = false;
                return;
            }

            // Dialog that prompts for setting OfficeSuite as default app association
            if (!suppressPrompt)
            {
                DefaultAppDialog dlg = new DefaultAppDialog();
                dlg.Owner = parent;
                dlg.Title = dialogTitle;
                dlg.Message = prompt;
                dlg.RegisteredAppName = appId;
                dlg.DefaultFileExtension = fileExtension;               
                dlg.ShowDialog();
                suppressPrompt = dlg.DontAskAgain;
            }
        }

        /// <summary>
        /// sourceAccount stays null when the viewer view's data context is not a
        /// MailViewerViewModel, and NewMail then runs with null.
        /// </summary>
        private void OnCreateComposeWindow()
        {
            Account sourceAccount = null;
            var viewModel = this.emailViewerView.DataContext as MailViewerViewModel;
            if (viewModel != null)
                sourceAccount = viewModel.Context.SourceAccount;

            // Nothing happens when the main window's resources hold no IMainWindowCommands under
            // WindowCommands.
            var mainWindowCommands = Application.Current.MainWindow.Resources["WindowCommands"] as IMainWindowCommands;

            if (mainWindowCommands != null)
            {
                mainWindowCommands.NewMail.Execute(sourceAccount);
            }
        }
    }
}
