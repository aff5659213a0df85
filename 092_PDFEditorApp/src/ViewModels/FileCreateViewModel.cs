/*
 * Provides the Create page of the file menu, with commands that start a new PDF from a scanner, an
 * image, the clipboard, a blank page, combined files or office documents. All of these commands
 * except Combine Files are wrapped in PremiumFeatureCommand with a display name. Each action goes
 * to a new ActionExecutor, to the scanner or to a combine-files provider. While the page is
 * active, it listens for clipboard changes so the clipboard command's enabled state follows the
 * clipboard contents.
 */
using System.Windows;
using System.Windows.Input;
using MiraLor.Commands;
using MiraLor.Localization;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using MiraLor.BrivoVia;
using MiraLor.Utils.Analytics;
using OfficeSuite.Bootstrapper;
using OfficeSuite.Localization;
using PDFCommon.Utils;
using Prism.Commands;
using PDFEditorApp.Utils;
using PDFEditorApp.WIAScanners;
using MiraLor.Utils;
using MiraLor.Logging;
using CommonServiceLocator;
using Prism.Events;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.RecentFiles;
using MiraLor.RecentFiles.ViewModels;
using Application = System.Windows.Application;
using RecentFileFilter = MiraLor.RecentFiles.DataFilters.RecentFileFilter;
using OfficeSuite.BrivoVia.FileTransfer;
using MiraLor.Cloud;

namespace PDFEditorApp.ViewModels
{
    public class FileCreateViewModel : FileMenuItem
    {
        private const string CreateAutomationId = "menuFileCreate";
        private const string CreateTitleResourceKey = "miStartFileMenuCreate";
        private const string CreateIconResourceKey = "FileMenuItemCreate";
        private readonly IFileMenu fileMenu;
        /// <summary>
        /// The unwrapped clipboard command, kept so ClipboardContentChanged can raise
        /// CanExecuteChanged on it; CreateFromClipboardCommand is its premium wrapper.
        /// </summary>
        private DelegateCommand createFromClipboardCommand;

        public FileCreateViewModel(IFileMenu fileMenu)
            : base("Create", CreateAutomationId, CreateTitleResourceKey, CreateIconResourceKey)
        {
            this.fileMenu = fileMenu;

            CreateFromScannerCommand = new PremiumFeatureCommand(new DelegateCommand(CreateFromScanner), "Create From Scanner");
            CreateFromImageCommand = new PremiumFeatureCommand(new DelegateCommand(CreateFromImage), "Create From Image");
            CreatetWithBlankPageCommand = new PremiumFeatureCommand(new DelegateCommand(CreateWithBlankPage), "Create Blank Document");
            CombineFilesCommand = new DelegateCommand(CombineFiles);
            createFromClipboardCommand = new DelegateCommand(CreateFromClipboard, CanCreateFromClipboard);
            CreateFromClipboardCommand = new PremiumFeatureCommand(createFromClipboardCommand, "Create From Clipboard");
            CreateFromOfficeDocumentCommand = new PremiumFeatureCommand(new DelegateCommand(CreateFromOfficeDocument), "Convert Documents To Pdf");
        }

        #region Commands

        public ICommand CreateFromScannerCommand { get; }

        public ICommand CreateFromImageCommand { get; }

        public ICommand CreateFromClipboardCommand { get; }

        public ICommand CreatetWithBlankPageCommand { get; }

        public ICommand CombineFilesCommand { get; }

        public ICommand CreateFromOfficeDocumentCommand { get; }

        #endregion

        /// <summary>
        /// Records the page view and starts listening to the clipboard. OnDeactivate removes the
        /// same handler, so the subscription lasts only while the page is active.
        /// </summary>
        protected override void OnActivate()
        {
            MSGA4Analytics.ReplacePageView("FileMenu/Create");
            ClipboardMonitor.OnClipboardChange += ClipboardContentChanged;
        }

        protected override void OnDeactivate()
        {
            ClipboardMonitor.OnClipboardChange -= ClipboardContentChanged;
        }

        private void CreateFromScanner()
        {
            Scan.Create("file_menu");
        }

        private void CreateFromImage()
        {
            // The event aggregator is resolved from the service locator on each call instead of
            // being passed in through the constructor.
            ActionExecutor executor = new ActionExecutor(ServiceLocator.Current.GetInstance<IEventAggregator>(), fileMenu);

            executor.Execute(ExtraAction.CreateFromImage);
        }

        /// <summary>
        /// Because this is async void, an exception from Provide is raised on the calling
        /// synchronization context instead of reaching the command.
        /// </summary>
        private async void CombineFiles()
        {
            var combineFilesProvider = new CombineFilesProvider();
            await combineFilesProvider.Provide(true);
        }

        private void CreateFromClipboard()
        {
            ActionExecutor executor = new ActionExecutor(ServiceLocator.Current.GetInstance<IEventAggregator>(), fileMenu);

            executor.Execute(ExtraAction.CreateFromClipboard);
        }

        private void CreateWithBlankPage()
        {
            ActionExecutor executor = new ActionExecutor(ServiceLocator.Current.GetInstance<IEventAggregator>(), fileMenu);

            executor.Execute(ExtraAction.CreateBlankDocument);
        }

        private void CreateFromOfficeDocument()
        {
            ActionExecutor executor = new ActionExecutor(ServiceLocator.Current.GetInstance<IEventAggregator>(), fileMenu);

            executor.Execute(ExtraAction.ConvertFromOfficeDocuments);
        }

        private bool CanCreateFromClipboard()
        {
            // Only image content enables Create From Clipboard; text on the clipboard leaves it
            // disabled.
            return Clipboard.ContainsImage();
        }

        private void ClipboardContentChanged()
        {
            // Makes bound controls call CanCreateFromClipboard again.
            createFromClipboardCommand.RaiseCanExecuteChanged();
        }
    }
}
