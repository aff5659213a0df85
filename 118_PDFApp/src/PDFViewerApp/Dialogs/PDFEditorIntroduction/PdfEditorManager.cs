/*
 * Detects whether the separate PDF editor is installed and launches it, passing the viewer's
 * sign-in, activation key and current file as arguments. At construction it takes a snapshot of
 * the active file, the deployment type and the install state. The dialogs then show a free or
 * premium view model whose open command calls back into Open. Open saves or closes the viewer's
 * document first, and OpenPDFExtra then chooses between the packaged install and the desktop
 * install, preferring the one that matches how the viewer runs. Launch failures are logged and not
 * rethrown.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Logging;
using MiraLor;
using MiraLor.CommandLine;
using MiraLor.Controls.FileMenuWindow.Banners;
using QuareFen.Windows.CommandLine;
using MiraLor.FileSystemInteractions;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.Installations;
using MiraLor.BrivoVia;
using MiraLor.Utils;
using MiraLor.Utils.UriProtocols;
using PDFCommon;
using Windows = System.Windows;
using QuareFen.Windows;
using Modules = QuareFen.Modules.Modules;

namespace PDFViewerApp.Dialogs.PDFEditorIntroduction
{
    internal class PdfEditorManager
    {
        private readonly PdfExtraDownloader pdfExtraDownloader;
        private readonly bool isWpfInstalled;
        private readonly bool isPackageInstalled;
        private readonly FileEntry fileEntry;

        public PdfEditorManager()
        {
            // Captured once, so the file that is current when the manager is built is the one
            // later passed to the editor; with no document open it is null, and no file argument
            // is produced.
            this.fileEntry = PDFApplication.ActivePdfDocumentViewModel?.CurrentFile;
            this.pdfExtraDownloader = new PdfExtraDownloader(BrivoVia.Instance.ApplicationMode);

            IsRunningAsPackage = DeploymentTypeDetector.DeploymentType.IsPackage();
            IsPdfEditingSupported = BrivoVia.Instance.ApplicationMode.IsPdfEditingSupported;

            var isInstallationChecker = new InstallationChecker(new QuarefenRegistries());
            (bool isWpfInstalled, bool isPackageInstalled) = isInstallationChecker.IsPdfExtraInstalled();
            this.isWpfInstalled = isWpfInstalled;
            this.isPackageInstalled = isPackageInstalled;
            IsInstalled = this.isWpfInstalled || this.isPackageInstalled;
        }

        internal bool IsRunningAsPackage { get; }
        internal bool IsInstalled { get; }
        internal bool IsPdfEditingSupported { get; }

        /// <summary>What the dialog's open button runs: the operation the window handed with the dialog.</summary>
        internal Func<Task> OpenOperation { get; private set; }

        internal void ShowDialogForPremiumUsers(string clickedBy, Func<Task> openOperation = null)
        {
            // Stored before the modal dialog is shown so the view model's open command can read
            // it; a null value makes that command fall back to Open.
            OpenOperation = openOperation;
            new PDFEditorDialog
            {
                DataContext = new PremiumUsersViewModel(this, pdfExtraDownloader, clickedBy, BrivoVia.Instance.CurrentUser.IsLogged)
            }.ShowDialog();
        }

        internal void ShowDialogForNewUsers(string clickedBy, Func<Task> openOperation)
        {
            OpenOperation = openOperation;
            new PDFEditorDialog
            {
                DataContext = new FreeUsersViewModel(this, pdfExtraDownloader, BrivoVia.Instance.CurrentUser.IsLogged, clickedBy)
            }.ShowDialog();
        }

        /// <summary>
        /// When the document can be saved, the editor is launched from SaveAndDo's callback;
        /// otherwise the document is closed, the editor started, and only then the main window
        /// closed.
        /// </summary>
        internal async Task Open()
        {
            if (PDFApplication.MainWindow.CanExecuteSaveDocument())
            {
                await PDFApplication.MainWindow.SaveAndDo(() => OpenPDFExtra());
            }
            else
            {
                await PDFApplication.MainWindow.CloseDocumentInViewer();
                await OpenPDFExtra();

                ((System.Windows.Window)PDFApplication.MainWindow).Close();
            }
        }

        /// <summary>Starts the editor on the named item of its file menu instead of on the viewer's file.</summary>
        internal Task OpenPDFExtraFileMenu(string fileMenuItem) => OpenPDFExtra(ArgumentsBuilder.GetOpenFileMenuArguments(fileMenuItem));

        /// <summary>
        /// For example, a packaged viewer with both installs present launches the package, while an
        /// unpackaged viewer with only the package installed falls through to the third branch and
        /// also launches the package; with neither install, nothing happens.
        /// </summary>
        private async Task OpenPDFExtra(string target = null)
        {
            if (IsRunningAsPackage && isPackageInstalled)
            {
                await OpenPackage(target);
            }
            else if (!IsRunningAsPackage && isWpfInstalled)
            {
                await OpenWpf(target);
            }
            else if (isPackageInstalled)
            {
                await OpenPackage(target);
            }
            else if (isWpfInstalled)
            {
                await OpenWpf(target);
            }
        }

        private async Task OpenWpf(string target)
        {
            try
            {
                // Sign-in may need a network call for an exchange code, so it is awaited; an
                // explicit target replaces the current-file arguments.
                string parameterSign = await CreateSignInArguments();
                string parameterKey = CreateActivationKeyArguments();
                string path = target ?? CreateFileArguments();

                string parameters = ArgumentsBuilder.FormatArguments(parameterSign, parameterKey, path);

                // The returned process handle, when there is one, is disposed at once because
                // nothing waits on the started process.
                System.Diagnostics.Process.Start("PDFExtra.exe", parameters)?.Dispose();
            }
            catch (Exception e)
            {
                // Any failure, including a failed exchange-code request, is logged here and not
                // rethrown, so callers of Open see no exception from the launch.
                Log.WriteRelease(nameof(PdfEditorManager), "Try open wpf Pdf Extra: {0}", e);
            }
        }

        private async Task OpenPackage(string target)
        {
            try
            {
                string parameterSign = await CreateSignInArguments();
                string parameterKey = CreateActivationKeyArguments();
                // The file arguments are unescaped before going to the protocol launcher, whereas
                // the desktop launch passes them exactly as built.
                string path = target ?? System.Uri.UnescapeDataString(CreateFileArguments());

                await new ProtocolLauncher().Launch(Modules.PdfExtra, parameterSign, parameterKey, path);
            }
            catch (Exception e)
            {
                Log.WriteRelease(nameof(PdfEditorManager), "Try open PDF Extra package: {0}", e);
            }
        }

        private string CreateLoginArguments(string xchangeCode, string account)
        {
            // Returns empty rather than a partial sign-in when either the code or the account is
            // blank, so the editor starts without signing in.
            if (string.IsNullOrWhiteSpace(xchangeCode) || string.IsNullOrWhiteSpace(account))
            {
                return string.Empty;
            }

            return ArgumentsBuilder.GetSignInCommandArguments(account, xchangeCode);
        }

        private Task<string> GetExchangeCode(string account)
        {
            string userToken = BrivoVia.Instance.UserToken;
            // Requests an exchange code for the account against the editor's client identifier,
            // using the stored user token and no cancellation.
            return BrivoVia.Instance.Api.GetExchangeCode(account, userToken, "com.quarefen.windows.pdfextra", System.Threading.CancellationToken.None);
        }

        private async Task<string> CreateSignInArguments()
        {
            var result = string.Empty;

            // Signed-out users get no sign-in arguments and cause no network call.
            if (BrivoVia.Instance.CurrentUser.IsLogged)
            {
                string account = BrivoVia.Instance.UserAccount;
                string xchange = await GetExchangeCode(account);
                result = CreateLoginArguments(xchange, account);
            }

            return result;
        }

        private string CreateActivationKeyArguments()
        {
            var result = string.Empty;

            var quarefenRegistries = new QuarefenRegistries();
            // The key is passed only when the application mode supports editing and the registry
            // holds a key; in every other case the result is empty.
            if (BrivoVia.Instance.ApplicationMode.IsPdfEditingSupported && quarefenRegistries.TryGetActivationKey(out string key))
            {
                result = ArgumentsBuilder.GetActivationKeyArguments(key);
            }

            return result;
        }

        private string CreateFileArguments()
        {
            var result = string.Empty;

            if (this.fileEntry != null)
            {
                // Cloud files are described by file id, both accounts, name and path, while any
                // other file passes only its path.
                if (this.fileEntry.FileKey is CloudFileKey key)
                {
                    result = ArgumentsBuilder.GetOpenCloudFileArguments(
                        fileKey: key.FileId.FileKey,
                        currentAccount: key.Account,
                        fileName: this.fileEntry.FileName,
                        cloudFilePath: this.fileEntry.FilePath,
                        fileKeyAccount: key.FileId.Account
                    );
                }
                else
                {
                    result = ArgumentsBuilder.GetOpenLocalFileArguments(this.fileEntry.FilePath);
                }
            }

            return result;
        }
    }
}
