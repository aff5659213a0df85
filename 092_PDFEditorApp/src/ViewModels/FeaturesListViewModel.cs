/*
 * Builds and keeps the home screen's list of PDF features, each a FeatureItem that pairs an
 * ExtraAction with a command and a group key, and lets the user pin items to the front.
 * InitFeatures assembles a fixed default order, adds entries that depend on the application mode,
 * OCR availability and translation settings, copies the result into the bound FeaturesList, and
 * then moves saved pinned features to the top. Pinning and unpinning reorder FeaturesList against
 * the untouched default list and save the pinned ids after every change. Most feature commands
 * publish ToolsDialogClosedEvent first, then either open a file-picking dialog that carries the
 * chosen action or hand the action to an ActionExecutor. The web cart and the clipboard command's
 * enabled state are refreshed from events subscribed in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QuareFen.Configuration.LocalStorageSettings;
using CommonServiceLocator;
using MiraLor;
using MiraLor.Cloud;
using MiraLor.Commands;
using MiraLor.Controls.FileMenuWindow;
using DelegateCommand = Prism.Commands.DelegateCommand;
using MiraLor.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using MiraLor.RecentFiles;
using MiraLor.RecentFiles.ViewModels;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.FileTransfer;
using MiraLor.TagManager.Providers.Translation;
using PDFCommon.Utils;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.PubSubEvents;
using PDFEditorApp.Utils;
using PDFEditorApp.WIAScanners;
using MiraLor.Controls.Dialogs.Login.Bag;
using RecentFileFilter = MiraLor.RecentFiles.DataFilters.RecentFileFilter;
using System.Windows;
using MiraLor.AppMode;

namespace PDFEditorApp.ViewModels
{
    public class FeaturesListViewModel : BindableBase
    {
        private readonly IFileMenu fileMenu;
        private readonly IOfficeSuiteUrlBuilder urlBuilder;
        private readonly IRecoveryFilesManager recoveryFilesManager;
        private readonly IEventAggregator messenger;
        /// <summary>
        /// Kept as a field so OnClipboardChanged can raise CanExecuteChanged on the same instance
        /// that InitFeatures wraps in a PremiumFeatureCommand on every rebuild.
        /// </summary>
        private readonly DelegateCommand createFromClipboardCommand;
        private readonly IWebCartManager webCartManager;
        private WebCartViewModel webCart;
        private readonly ITranslationConfigProvider translationConfigProvider;
        private readonly ITelreZoIntegration telreZoIntegration;
        private readonly IHttpFileTransfer fileTransfer;

        public ObservableCollection<FeatureItem> FeaturesList { get; } = new ObservableCollection<FeatureItem>();
        /// <summary>
        /// Features in their default, unpinned order. This list is passed to the tools dialog and
        /// used by UnPinFeature to find where an unpinned item goes back. InitFeatures replaces it
        /// rather than editing it.
        /// </summary>
        private IList<FeatureItem> defaultOrderFeaturesList;
        /// <summary>
        /// Group keys stored on each FeatureItem; every feature gets exactly one of these four.
        /// </summary>
        private const string editGroupKey = "btEdit1";
        private const string createGroupKey = "miStartFileMenuCreate";
        private const string convertGroupKey = "ConvertLabel";
        private const string readGroupKey = "ReadAndReViewLabel";
        /// <summary>
        /// Passed to webCartManager.GetCart both at construction and whenever the cart changes, so
        /// both fetches use the same value.
        /// </summary>
        private const string webCartBackground = "f8f8f8";

        #region Constructor

        public FeaturesListViewModel(IFileMenu fileMenu, IOfficeSuiteUrlBuilder urlBuilder, IRecoveryFilesManager recoveryFilesManager, IEventAggregator messenger, IWebCartManager webCartManager, ITranslationConfigProvider translationConfigProvider, IHttpFileTransfer fileTransfer, ITelreZoIntegration telreZoIntegration)
        {
            this.fileMenu = fileMenu;
            this.urlBuilder = urlBuilder;
            this.recoveryFilesManager = recoveryFilesManager;
            this.messenger = messenger;
            this.webCartManager = webCartManager;
            this.translationConfigProvider = translationConfigProvider;
            this.telreZoIntegration = telreZoIntegration;
            this.fileTransfer = fileTransfer;

            // The cart is fetched before the handler is subscribed; after that, changes replace
            // WebCart through WebCartManager_CartChanged.
            WebCart = webCartManager.GetCart(webCartBackground);
            this.webCartManager.CartChanged += WebCartManager_CartChanged;

            messenger.GetEvent<ClipboardContentChangedEvent>().Subscribe(OnClipboardChanged);

            createFromClipboardCommand = new DelegateCommand(CreateFromClipboard, CanCreateFromClipboard);
            MoreCommand = new DelegateCommand(OpenTools);
            PinFeatureCommand = new DelegateCommand<EventToCommandArgs>(PinFeature);
            UnPinFeatureCommand = new DelegateCommand<EventToCommandArgs>(UnPinFeature);

            // InitFeatures wraps createFromClipboardCommand, so it must run after that field is
            // assigned.
            InitFeatures();

            BrivoVia.Instance.ApplicationMode.ModeChanged += OnApplicationModeChanged;
        }

        private void OnApplicationModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            // Rebuilds only when one of these four mode flags differs between the old and new
            // mode; other mode changes leave the list as it is.
            if (e.OldMode.IsFree != e.NewMode.IsFree
               || e.OldMode.CanUpgradeSubscription != e.NewMode.CanUpgradeSubscription
               || e.OldMode.IsPdfConvertSupported != e.NewMode.IsPdfConvertSupported
               || e.OldMode.IsUltimate != e.NewMode.IsUltimate)
            {
                // Queued on the application dispatcher, so the bound collection is rebuilt on the
                // UI thread no matter which thread raised ModeChanged.
                Application.Current.Dispatcher.InvokeAsync(InitFeatures);
            }
        }

        #endregion

        #region Commands

        public ICommand MoreCommand { get; }
        public ICommand PinFeatureCommand { get; }
        public ICommand UnPinFeatureCommand { get; }

        #endregion

        #region Properties

        /// <summary>
        /// SetProperty raises PropertyChanged only when the new cart differs from the stored one.
        /// </summary>
        public WebCartViewModel WebCart { get => webCart; private set => SetProperty(ref webCart, value); }

        #endregion

        #region Private methods

        /// <summary>
        /// Rebuilds both lists from scratch. The previous FeatureItems and their IsPinned flags are
        /// discarded, and pinned state is restored from saved settings.
        /// </summary>
        private void InitFeatures()
        {
            // Base order of fourteen features that are present in every mode; the inserts below
            // index into this order.
            defaultOrderFeaturesList = new List<FeatureItem>
            {
                new FeatureItem(ExtraAction.EditTextAndImages,new DelegateCommand(EditTextAndImages),editGroupKey),
                new FeatureItem(ExtraAction.CreateBlankDocument,new PremiumFeatureCommand(new DelegateCommand(CreateBlankDocument),"Create Blank Document"),createGroupKey),
                new FeatureItem(ExtraAction.CreateFromScanner,new PremiumFeatureCommand(new DelegateCommand(CreateFromScanner),"Create From Scanner"),createGroupKey),
                new FeatureItem(ExtraAction.CombineFiles,new DelegateCommand(Combine),createGroupKey),
                new FeatureItem(ExtraAction.ShowOrganizePages,new PremiumFeatureCommand(new DelegateCommand(ShowOrganizePages),"Organize Pages"),editGroupKey),
                new FeatureItem(ExtraAction.Compress,new PremiumFeatureCommand(new DelegateCommand(Compress),"Compress"),editGroupKey),
                new FeatureItem(ExtraAction.FillAndSign,new DelegateCommand(FillAndSign),editGroupKey),
                new FeatureItem(ExtraAction.CreateFromImage,new PremiumFeatureCommand(new DelegateCommand(CreateFromImage),"Create From Image"),createGroupKey),
                new FeatureItem(ExtraAction.CreateFromClipboard,new PremiumFeatureCommand(createFromClipboardCommand,"Create From Clipboard"),createGroupKey),
                new FeatureItem(ExtraAction.ReviewAndAnnotate,new DelegateCommand(RevewAndAnnotate),readGroupKey),
                new FeatureItem(ExtraAction.ReadMode,new DelegateCommand(StartReadMode),readGroupKey),
                new FeatureItem(ExtraAction.GoToPrint,new DelegateCommand(Print),readGroupKey),
                new FeatureItem(ExtraAction.Protect,new DelegateCommand(Protect),readGroupKey),
                new FeatureItem(ExtraAction.Flatten,new PremiumFeatureCommand(new DelegateCommand(Flatten),"Flatten"),editGroupKey)
            };

            if (BrivoVia.Instance.ApplicationMode.CanUpgrade
                || BrivoVia.Instance.ApplicationMode.IsEditFormsPdfSupported)
            {
                // Index 3 puts Edit Forms right after Create From Scanner and ahead of Combine
                // Files.
                defaultOrderFeaturesList.Insert(3, new FeatureItem(ExtraAction.EditForms, new DelegateCommand(EditForms), editGroupKey));
            }

            if (BrivoVia.Instance.ApplicationMode.CanUpgrade
                || BrivoVia.Instance.ApplicationMode.IsPdfConvertSupported)
            {
                // Index 4 depends on the Edit Forms insert above. With it, Convert to Word lands
                // right after Edit Forms; without it, Convert to Word lands after Combine Files
                // and ahead of Organize Pages.
                defaultOrderFeaturesList.Insert(4, new FeatureItem(ExtraAction.ConvertToWord, new DelegateCommand(ConvertToWord), convertGroupKey));
                defaultOrderFeaturesList.Add(new FeatureItem(ExtraAction.ConvertToExcel, new DelegateCommand(ConvertToExcel), convertGroupKey));
                defaultOrderFeaturesList.Add(new FeatureItem(ExtraAction.ConvertToPowerpoint, new DelegateCommand(ConvertToPowerpoint), convertGroupKey));
                defaultOrderFeaturesList.Add(new FeatureItem(ExtraAction.ConvertToEPub, new DelegateCommand(ConvertToEPub), convertGroupKey));
                defaultOrderFeaturesList.Add(new FeatureItem(ExtraAction.ConvertToImage, new DelegateCommand(ConvertToImage), convertGroupKey));
            }

            if (BrivoVia.Instance.ApplicationMode.CanUpgrade
                || BrivoVia.Instance.ApplicationMode.IsPaidEnginesPdfConvertSupported)
            {
                defaultOrderFeaturesList.Add(new FeatureItem(ExtraAction.ConvertToHtml, new DelegateCommand(ConvertToHtml), convertGroupKey));
                defaultOrderFeaturesList.Add(new FeatureItem(ExtraAction.ConvertToRtf, new DelegateCommand(ConvertToRtf), convertGroupKey));
            }

            if (OCRVisibleHelper.OCRAvailable)
                defaultOrderFeaturesList.Add(new FeatureItem(ExtraAction.RecognizeText, new PremiumFeatureCommand(new DelegateCommand(RecognizeText), "Recognize Text"), convertGroupKey));

            // Translate needs OCR to be available and translation to be enabled in its config.
            if (OCRVisibleHelper.OCRAvailable && translationConfigProvider.GetIsTranslationEnabled())
                defaultOrderFeaturesList.Add(new FeatureItem(ExtraAction.TranslatePDF, new PremiumFeatureCommand(new DelegateCommand(TranslatePDF), "Translate"), convertGroupKey));

            if (BrivoVia.Instance.ApplicationMode.CanUpgrade
                || BrivoVia.Instance.ApplicationMode.IsConvertDocumentsToPdfSupported)
            {
                defaultOrderFeaturesList.Add(new FeatureItem(ExtraAction.ConvertFromOfficeDocuments, new PremiumFeatureCommand(new DelegateCommand(ConvertFromOfficeDocuments), "Convert Documents To Pdf"), createGroupKey));
            }

            FeaturesList.Clear();

            FeaturesList.AddRange(defaultOrderFeaturesList);

            // Maps each saved id, in saved order, to the feature with that Id. An id with no
            // matching feature, for example a feature the current mode leaves out, becomes null
            // and is dropped. SingleOrDefault throws if two items share an Id.
            var pinnedFeatures = SettingsHelper.PinnedHomeScreenFeatures.Select(featureId => FeaturesList.SingleOrDefault(f => f.Id == featureId)).Where(f => f != null);

            // Reverse buffers the whole query before it yields anything, so all lookups finish
            // before items start moving. Inserting each item at index 0 in reverse order restores
            // the saved order at the top. Example: a saved list of Compress then Protect inserts
            // Protect first and then Compress ahead of it, giving Compress, Protect, and then the
            // rest in default order.
            foreach (var feature in pinnedFeatures.Reverse())
            {
                FeaturesList.Remove(feature);
                FeaturesList.Insert(0, feature);
                feature.IsPinned = true;
            }
        }

        /// <summary>
        /// Like most handlers below, this only forwards its action to ExecuteFeature, which asks
        /// the user to pick a file first.
        /// </summary>
        private void StartReadMode()
        {
            ExecuteFeature(ExtraAction.ReadMode);
        }

        private void RecognizeText()
        {
            ExecuteFeature(ExtraAction.RecognizeText);
        }

        private void ShowOrganizePages()
        {
            ExecuteFeature(ExtraAction.ShowOrganizePages);
        }

        private void ConvertToHtml()
        {
            ExecuteFeature(ExtraAction.ConvertToHtml);
        }

        private void ConvertToRtf()
        {
            ExecuteFeature(ExtraAction.ConvertToRtf);
        }

        private void ConvertToPowerpoint()
        {
            ExecuteFeature(ExtraAction.ConvertToPowerpoint);
        }

        private void ConvertToEPub()
        {
            ExecuteFeature(ExtraAction.ConvertToEPub);
        }

        private void ConvertToExcel()
        {
            ExecuteFeature(ExtraAction.ConvertToExcel);
        }

        private void ConvertToWord()
        {
            ExecuteFeature(ExtraAction.ConvertToWord);
        }

        private void ConvertToImage()
        {
            ExecuteFeature(ExtraAction.ConvertToImage);
        }

        /// <summary>
        /// Unlike the file-based features, this handler and the clipboard, image and blank-document
        /// handlers skip the open dialog and pass the action straight to a new ActionExecutor.
        /// </summary>
        private void ConvertFromOfficeDocuments()
        {
            messenger.GetEvent<ToolsDialogClosedEvent>().Publish();

            ActionExecutor executor = new ActionExecutor(messenger, fileMenu);

            executor.Execute(ExtraAction.ConvertFromOfficeDocuments);
        }

        private void Print()
        {
            ExecuteFeature(ExtraAction.GoToPrint);
        }

        private void Protect()
        {
            ExecuteFeature(ExtraAction.Protect);
        }

        private void RevewAndAnnotate()
        {
            ExecuteFeature(ExtraAction.ReviewAndAnnotate);
        }

        /// <summary>
        /// Because this is async void, an exception from Provide does not reach the command; it is
        /// raised on the synchronization context that started the method.
        /// </summary>
        private async void Combine()
        {
            messenger.GetEvent<ToolsDialogClosedEvent>().Publish();
            var combineFilesProvider = new CombineFilesProvider();
            await combineFilesProvider.Provide(true);
        }

        private void CreateFromClipboard()
        {
            messenger.GetEvent<ToolsDialogClosedEvent>().Publish();

            ActionExecutor executor = new ActionExecutor(messenger, fileMenu);

            executor.Execute(ExtraAction.CreateFromClipboard);
        }

        /// <summary>
        /// The command calls this whenever CanExecuteChanged fires, which OnClipboardChanged
        /// triggers. It checks only for image content.
        /// </summary>
        private bool CanCreateFromClipboard()
        {
            return Clipboard.ContainsImage();
        }

        private void CreateFromImage()
        {
            messenger.GetEvent<ToolsDialogClosedEvent>().Publish();
            ActionExecutor executor = new ActionExecutor(messenger, fileMenu);

            executor.Execute(ExtraAction.CreateFromImage);
        }

        private void CreateBlankDocument()
        {
            messenger.GetEvent<ToolsDialogClosedEvent>().Publish();

            ActionExecutor executor = new ActionExecutor(messenger, fileMenu);

            executor.Execute(ExtraAction.CreateBlankDocument);
        }

        private void CreateFromScanner()
        {
            messenger.GetEvent<ToolsDialogClosedEvent>().Publish();
            // Goes through Scan.Create with a fixed caller string instead of using an
            // ActionExecutor.
            Scan.Create("home_page");
        }

        private void Compress()
        {
            ExecuteFeature(ExtraAction.Compress);
        }

        private void FillAndSign()
        {
            ExecuteFeature(ExtraAction.FillAndSign);
        }

        private void EditTextAndImages()
        {
            ExecuteFeature(ExtraAction.EditTextAndImages);
        }

        private void EditForms()
        {
            ExecuteFeature(ExtraAction.EditForms);
        }

        private void TranslatePDF()
        {
            ExecuteFeature(ExtraAction.TranslatePDF);
        }

        /// <summary>
        /// Shared path for features that work on an existing file: it closes the tools dialog
        /// through the event, then opens the file dialog.
        /// </summary>
        private void ExecuteFeature(ExtraAction feature)
        {
            messenger.GetEvent<ToolsDialogClosedEvent>().Publish();
            OpenFile(feature);
        }

        /// <summary>
        /// Builds a recent-files view model limited to the supported PDF extensions and shows the
        /// open dialog with the action attached to it.
        /// </summary>
        private void OpenFile(ExtraAction extraAction)
        {
            var recentFileFilter = new RecentFileFilter("pdfs");
            recentFileFilter.AddSupportedExtensions(PdfSupportedExtensions.AllSupportedExtensions);
            // The factory builds a RecentFilesService for each User it is given, resolving the
            // repository from the service locator when it is called.
            OpenDialogRecentFilesViewModel recentFilesVm = new OpenDialogRecentFilesViewModel(messenger, BrivoVia.Instance, recentFileFilter, recoveryFilesManager, (User user) => new RecentFilesService(user, CommonServiceLocator.ServiceLocator.Current.GetInstance<IRecentFilesRepository>(), BrivoVia.Instance, recentFileFilter, new MiraLor.Logging.Logger()), fileTransfer, telreZoIntegration);
            recentFilesVm.FileMenu = fileMenu;
            recentFilesVm.ExtraAction = extraAction;

            // The action is also stored on the main window when that window is a PDFEditorWindow;
            // otherwise only the dialog and the view model carry it.
            if (Application.Current.MainWindow is PDFEditorWindow pdfEditorWindow)
                pdfEditorWindow.ExtraAction = extraAction;

            PdfEditorDialogService dialogService = new PdfEditorDialogService();
            // The result callback ignores the outcome.
            dialogService.ShowOpenDialog(new OpenDialogParameters(extraAction, recentFilesVm, fileMenu, urlBuilder, recoveryFilesManager, messenger), (result) => { });
        }

        private void OpenTools()
        {
            PdfEditorDialogService service = new PdfEditorDialogService();
            // Gives the tools dialog the default-order list and this view model's pin commands, so
            // pins made there reorder FeaturesList here.
            service.ShowToolsDialog(new ToolsDialogParameters(defaultOrderFeaturesList, messenger, PinFeatureCommand, UnPinFeatureCommand), (result) => { });
        }

        private void OnClipboardChanged()
        {
            createFromClipboardCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Pinned items sit at the front of FeaturesList, and a newly pinned item goes after the
        /// ones already pinned.
        /// </summary>
        private void PinFeature(EventToCommandArgs args)
        {
            // avoid launch feature bound to the main list
            ((RoutedEventArgs)args.EventArgs).Handled = true;

            FeatureItem featureItem = (FeatureItem)args.CommandParameter;
            // Set before the search below so the item itself cannot be picked as the first
            // unpinned one.
            featureItem.IsPinned = true;

            FeatureItem firstUnPinFeature = FeaturesList.FirstOrDefault(f => !f.IsPinned);

            if (firstUnPinFeature != null)
            {
                FeaturesList.Remove(featureItem);
                // IndexOf is taken after the removal. Example: with P pinned and the list P, A, B,
                // C, pinning C finds A; the removal leaves P, A, B, and C goes in at index 1,
                // giving P, C, A, B. If every item is pinned, the list is left unchanged.
                FeaturesList.Insert(FeaturesList.IndexOf(firstUnPinFeature), featureItem);
            }

            // Saves the pinned ids in their current display order, which InitFeatures restores
            // later.
            SettingsHelper.PinnedHomeScreenFeatures = FeaturesList.Where(f => f.IsPinned).Select(f => f.Id);
        }

        private void UnPinFeature(EventToCommandArgs args)
        {
            // avoid launch feature bound to the main list
            ((RoutedEventArgs)args.EventArgs).Handled = true;

            FeatureItem featureItem = (FeatureItem)args.CommandParameter;

            // Finds the first unpinned feature at or after this one in the default order. The item
            // itself is skipped because its IsPinned is still true here, which is why that flag is
            // cleared only at the end. Example: with default A, B, C, D and the list C, A, B, D,
            // unpinning C finds D; the removal leaves A, B, D, and C goes in before D, giving A,
            // B, C, D again.
            FeatureItem nextUnpinnedFeature = defaultOrderFeaturesList.Skip(defaultOrderFeaturesList.IndexOf(featureItem)).FirstOrDefault(f => !f.IsPinned);

            FeaturesList.Remove(featureItem);

            if (nextUnpinnedFeature != null)
            {
                FeaturesList.Insert(FeaturesList.IndexOf(nextUnpinnedFeature), featureItem);
            }
            else
            {
                // When no unpinned feature follows in the default order, the item goes to the end.
                FeaturesList.Add(featureItem);
            }

            featureItem.IsPinned = false;

            // Saved the same way as in PinFeature, in display order.
            SettingsHelper.PinnedHomeScreenFeatures = FeaturesList.Where(f => f.IsPinned).Select(f => f.Id);
        }

        private void Flatten()
        {
            ExecuteFeature(ExtraAction.Flatten);
        }

        #endregion

        private void WebCartManager_CartChanged(object sender, EventArgs args)
        {
            // Fetches the cart again with the same argument; the WebCart setter notifies bindings.
            WebCart = webCartManager.GetCart(webCartBackground);
        }
    }
}
