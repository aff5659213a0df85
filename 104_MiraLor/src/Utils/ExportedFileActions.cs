using System;
using System.Threading.Tasks;
using MiraLor.Cloud;
using QuareFen.Modules;
using QuareFen.Windows.Installations;

namespace MiraLor.Utils
{
    /// <summary>
    /// What the dialog after an export can do with the exported file: show it in its folder, or
    /// open it in the suite's app of its module. When that app is not installed, opening offers it:
    /// the PDF app through its download promotion (a yes opens the file through the app's protocol,
    /// which lets the system find the app), the office apps through the install promotion, if any.
    /// </summary>
    public class ExportedFileActions
    {
        private readonly IProcessStarter processStarter;
        private readonly IAppInstallStateChecker installStateChecker;
        private readonly Func<string, Modules, Task> openLocalFileAsync;
        private readonly Action officeInstallPromotion;
        private readonly Func<bool> pdfDownloadPromotion;

        public ExportedFileActions(IProcessStarter processStarter, IAppInstallStateChecker installStateChecker,
            Func<string, Modules, Task> openLocalFileAsync, Action officeInstallPromotion, Func<bool> pdfDownloadPromotion)
        {
            this.processStarter = processStarter;
            this.installStateChecker = installStateChecker;
            this.openLocalFileAsync = openLocalFileAsync;
            this.officeInstallPromotion = officeInstallPromotion;
            this.pdfDownloadPromotion = pdfDownloadPromotion;
        }

        /// <summary>
        /// True when the module's app is installed or can be offered.
        /// </summary>
        public bool CanOpen(Modules? module)
        {
            return module is { } app
                && (installStateChecker.IsAnyProductInstalled(app) || (app == Modules.PdfExtra ? pdfDownloadPromotion : officeInstallPromotion) != null);
        }

        public async Task ExecuteAsync(ExportedFileAction action, string filePath, Modules? module)
        {
            switch (action)
            {
                case ExportedFileAction.OpenFileLocation:
                    processStarter.ShowSelectedFileOrFolderInWindowsExplorer(filePath);
                    break;
                case ExportedFileAction.Open when module is { } app:
                    if (installStateChecker.IsAnyProductInstalled(app)
                        || (app == Modules.PdfExtra && pdfDownloadPromotion?.Invoke() == true))
                    {
                        await openLocalFileAsync(filePath, app);
                    }
                    else if (app != Modules.PdfExtra)
                    {
                        officeInstallPromotion?.Invoke();
                    }

                    break;
            }
        }
    }
}
