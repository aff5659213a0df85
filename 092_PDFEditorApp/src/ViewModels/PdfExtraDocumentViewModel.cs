/*
 * Document view model that plugs app-specific pieces into PdfDocumentViewModel. It creates new
 * documents in a temp folder and supplies its own attachments side bar, signature view model and
 * restrictions banderol helper. It reports successful opens and saves to RateUsProcessor. It also
 * tracks the active page element editor and swaps the properties view model that goes with it;
 * when none has been set, it falls back to a DocumentPropertiesViewModel from the service locator.
 */
namespace PDFEditorApp.ViewModels
{
    using System;
    using CommonServiceLocator;
    using MiraLor.Cloud;
    using MiraLor.ViewModels;
    using PDF;
    using PDF.Controls;
    using PDF.Controls.Editing;
    using PDFCommon;
    using PDFCommon.Attachments;
    using PDFCommon.BanderolsHelpers;
    using PDFCommon.Utils;
    using PDFCommon.ViewModels;
    using PDFEditorApp.BanderolsHelpers;
    using PDFEditorApp.Rating;
    using PDFEditorApp.Utils;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;

    public class PdfExtraDocumentViewModel : PdfDocumentViewModel
    {
        private PageElementEditor mPageElementEditor;
        private INotifyPropertyChanged annotationPropertiesViewModel;
        private TextBlockEditorProperties textBlockEditorProperties;

        public PdfExtraDocumentViewModel(DocumentViewModelDependencies dependencies)
            : base(dependencies)
        {
        }

        protected override string NewFileFormat => "Untitled({0}).pdf";

        protected override Task New(string tempFolder)
        {
            // The document is created synchronously, so the returned task is already complete.
            Document = PagedDocument.Create(DocumentEnvironment.CreateEnvironment(PDFApplication.Environment, tempFolder));
            return Task.CompletedTask;
        }

        public override AttachmentsSideBarViewModel? AttachmentsSideBarVM
        {
            get
            {
                // With no document, the cached side bar is disposed and cleared, so a later
                // document gets a new one.
                if (Document == null)
                {
                    attachmentsSideBarViewModel?.Dispose();
                    attachmentsSideBarViewModel = null;

                    return null;
                }

                // The cached instance stays bound to the document it was built with; the base
                // class's Document setter drops it when the document changes.
                if (attachmentsSideBarViewModel == null)
                {
                    attachmentsSideBarViewModel = new PDFExtraAttachmentsSideBarViewModel(Document);
                }

                return attachmentsSideBarViewModel;
            }
        }

        protected override SignatureViewModel CreateSignatureViewModel(PagedDocument document)
        {
            return new PDFExtraSignatureViewModel(document);
        }

        protected override RestrictionsInfoBanderolHelper CreateRestrictionsInfoBanderolHelper()
        {
            return new PDFExtraRestrictionsInfoBanderolHelper(Document);
        }

        protected override Task<string> OpenAsync(string path, string cachedir)
        {
            // The base task is returned unchanged, so callers still see its result, fault or
            // cancellation; the continuation is only a side effect.
            var result = base.OpenAsync(path, cachedir);

            // OnlyOnRanToCompletion counts only opens that succeed.
            // FromCurrentSynchronizationContext runs the counter on the caller's context and
            // throws if there is none, so this must be called from a thread that has a
            // synchronization context, such as the UI thread.
            _ = result.ContinueWith(_ =>
            {
                ServiceLocator.Current.GetInstance<RateUsProcessor>().ProcessOpenDocument();
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());

            return result;
        }

        protected override Task<string> SaveAsAsync(string filepath, string? fileType, string selectedSaveExtensionKey)
        {
            var result = base.SaveAsAsync(filepath, fileType, selectedSaveExtensionKey);

            // Same pattern as OpenAsync: only saves that complete successfully are counted.
            _ = result.ContinueWith(_ =>
            {
                ServiceLocator.Current.GetInstance<RateUsProcessor>().ProcessSaveDocument();
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());

            return result;
        }

        public PageElementEditor PageElementEditor
        {
            get => mPageElementEditor;
            set
            {
                // Setting the same editor again does nothing, so no new properties view model is
                // built.
                if (mPageElementEditor != value)
                {
                    mPageElementEditor = value;

                    // Text editing properties are passed only for a TextBlockEditor; other editors
                    // get null.
                    var editTextProperties = value is TextBlockEditor ? TextBlockEditorProperties : null;
                    // Assigned before the change notification, so handlers of PageElementEditor
                    // already see the matching properties view model.
                    AnnotationPropertiesViewModel = new PageElementEditorViewModel(value, editTextProperties);
                    NotifyPropertyChanged(nameof(PageElementEditor));
                }
            }
        }

        public INotifyPropertyChanged AnnotationPropertiesViewModel
        {
            // Lazily falls back to a DocumentPropertiesViewModel from the service locator when
            // nothing has been set.
            get => annotationPropertiesViewModel ??= ServiceLocator.Current.GetInstance<DocumentPropertiesViewModel>();
            set
            {
                // When replaced, a DocumentPropertiesViewModel held here is disposed; editor view
                // models are simply dropped.
                if (annotationPropertiesViewModel is DocumentPropertiesViewModel existingViewModel)
                {
                    existingViewModel.Dispose();
                }

                SetProperty(ref annotationPropertiesViewModel, value);
            }
        }

        /// <summary>
        /// Created once, and only when InteractionMode is edit. Outside edit mode null is returned
        /// and not cached, so a later call in edit mode still creates the object.
        /// </summary>
        public TextBlockEditorProperties TextBlockEditorProperties =>
            textBlockEditorProperties ??= InteractionMode.IsEdit() ? new() : null;
    }
}
