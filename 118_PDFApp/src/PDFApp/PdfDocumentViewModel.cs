/*
 * Backs one open PDF document window. It holds the loaded PagedDocument, the view state the UI
 * binds to (page, zoom, columns, side panes, touch mode) and the status and progress fields shown
 * while a long operation runs. Opening goes through OpenAsync, which asks for a password when one
 * is needed and then assigns Document; that setter moves the event handlers from the old document
 * to the new one and may start signature validation. Saving goes through SaveAsAsync, which
 * chooses among security settings from UpdateSecurityHandler, parameters from SetSigningParams and
 * a plain save, and clears whichever pending setting it used. Async continuations run on the
 * captured UI synchronization context so they can update bound properties. GetDocumentProperties
 * builds the file menu info list from the document info entries, file size, page geometry and
 * permission bits.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Security.Cryptography.X509Certificates;

using Newtonsoft.Json;

using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using PDF.Controls.Converters;

using PDFApp.Utils;
using PDFApp.ViewModels;

using OfficeSuite.Localization;

using MiraLor;
using MiraLor.PubSubEvents;

using Drawing = System.Drawing;
using PDFApp.Dialogs;
using System.Windows.Threading;
using Microsoft.Win32;
using Microsoft.CSharp;
using System.Text;
using Prism.Events;
using System.Collections.Specialized;
using OnlineImageSearch;
using System;

namespace PDFApp
{
    /// <summary>
    /// This viewmodel is complex enough to behave like 
    /// it's own model
    /// </summary>
    public class PdfDocumentViewModel : OfficeDocumentViewModel
    {
        /// <summary>
        /// Property names passed to NotifyPropertyChanged. Each string must match its property's
        /// name exactly, or bindings to that property will not refresh; some properties use nameof
        /// instead.
        /// </summary>
        public static readonly string CurrentPagePropertyName = "CurrentPage";
        public static readonly string DocumentPropertyName = "Document";
        public static readonly string ZoomPropertyName = "Zoom";
        public static readonly string HighlightedTextPropertyName = "HighlightedText";
        public static readonly string OperationProgressPropertyName = "OperationProgress";
        public static readonly string OperationStatePropertyName = "OperationState";
        public static readonly string OperationDescriptionPropertyName = "OperationDescription";
        public static readonly string OperationProgressVisibilityPropertyName = "OperationProgressVisibility";
        public static readonly string HighlightColorPropertyName = "HighlightColor";
        public static readonly string HasCoverPagePropertyName = "HasCoverPage";
        public static readonly string IsOutlineExpandedPropertyName = "IsOutlineExpanded";
        public static readonly string IsThumbnailsViewExpandedPropertyName = "IsThumbnailsViewExpanded";
        public static readonly string IsCommentsViewExpandedPropertyName = "IsCommentsViewExpanded";
        public static readonly string IsInsertingAnnotationPropertyName = "IsInsertingAnnotation";
        public static readonly string ColumnsPropertyName = "Columns";
        public static readonly string PageScrollModePropertyName = "PageScrollMode";
        public static readonly string LastUsedDrawCommandIdPropertyName = "LastUsedDrawCommandId";
        public static readonly string IsDigitalSignaturesViewExpandedPropertyName = "IsDigitalSignaturesViewExpanded";

        /// <summary>
        /// Keys into the document info dictionary. Title, Subject and Keywords are const so they
        /// can be case labels in StoreDocumentProperty, and they are the only keys that method
        /// accepts. Author is read by TryGetDocumentAuthors.
        /// </summary>
        public const string TitleProperty = "Title";
        public const string SubjectProperty = "Subject";
        public const string KeywordsProperty = "Keywords";
        public const string CreatorProperty = "Creator";
        public const string ProducerProperty = "Producer";
        public const string CreationDateProperty = "CreationDate";
        public const string ModDateProperty = "ModDate";
        public static readonly string AuthorProperty = "Author";

        /// <summary>
        /// Index of the page in view. GetDocumentProperties uses it directly as an index into
        /// Document.Pages.
        /// </summary>
        private int mCurrentPageNumber;
        private double mZoom = 100.0;
        private string mHighlightedText;
        /// <summary>
        /// Percentage from 0 to 100. The progress callbacks multiply the reported fraction by 100,
        /// so a report of 0.25 shows as 25.
        /// </summary>
        private float mOperationProgress;
        private Visibility mOperationProgressVisibility = Visibility.Collapsed;
        private string mOperationState;
        private string mOperationDescription;
        private bool mIsInSnapshotMode;
        /// <summary>
        /// Setting TouchMode also switches snapshot mode off and decides whether the page object
        /// properties pane is open.
        /// </summary>
        private DocumentViewTouchMode mTouchMode = DocumentViewTouchMode.Select;
        private int mColumns = 1;
        private PageScrollMode mPageScrollMode = PageScrollMode.SingleContinuous;
        /// <summary>
        /// Created on first read of CancelCommand and reused after that.
        /// </summary>
        private ICommand mCancelCommand;
        /// <summary>
        /// Non-null only while an XPS export runs. CanCancelOperation reads it, so the cancel
        /// command is enabled only during that window.
        /// </summary>
        private System.Threading.CancellationTokenSource mCancellationTokenSource;
        private bool mHasCoverPage;
        private bool mIsOutlineExpanded;
        private bool mIsDigitalSignaturesViewExpanded;
        private bool mInsertingAnnotation;
        private bool mIsPageObjectPropertiesExpanded;
        private PagedDocument mPagedDocument;
        /// <summary>
        /// Encryption settings waiting for the next SaveAsAsync call, which uses them once and then
        /// sets this field back to null.
        /// </summary>
        private SecuritySettings mOutputSecuritySettings;
        /// <summary>
        /// Used by OnDocumentInfoChanged to publish the updated author information to other
        /// subscribers.
        /// </summary>
        private IEventAggregator eventAggregator;
        private string mLastUsedDrawCommandId = "FreeDraw";
        
        /// <summary>
        /// Rejects a null aggregator at construction, because OnDocumentInfoChanged publishes
        /// through it later without checking.
        /// </summary>
        public PdfDocumentViewModel(IEventAggregator eventAggregator)
        {
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("EventAggregator is null! It is needed for comunication between DocumentVM and FileMenuVM");
            }
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Holds the arguments for Document.SignAsync from the time SetSigningParams is called
        /// until SaveAsAsync uses them. All properties are set only in the constructor.
        /// </summary>
        private class SigningData
        {
            public X509Certificate2 Cetificate { get; private set; }
            public bool Certify { get; private set; }
            public SigningInfo Info { get; private set; }
            public SignatureWidget Widget { get; private set; }
            public SigningData(X509Certificate2 certificate, bool certify, SigningInfo info, SignatureWidget widget)
            {
                Cetificate = certificate;
                Certify = certify;
                Info = info;
                Widget = widget;
            }
        }

        /// <summary>
        /// Holds a timestamp server request for SaveAsAsync. Only Url is passed on to
        /// Document.TimestampAsync, and SetSigningParams always stores null for UserName and
        /// Password.
        /// </summary>
        private class TimestampData
        {
            public Uri Url { get; private set; }
            public string UserName { get; private set; }
            public string Password { get; private set; }
            public TimestampData(Uri url, string userName, string password)
            {
                Url = url;
                UserName = userName;
                Password = password;
            }
        }

        /// <summary>
        /// Concrete subclass that only passes the cache directory to ResourceManagerEx. OpenAsync
        /// creates a new one for each document it opens.
        /// </summary>
        private class ResourceManagerImpl : ResourceManagerEx
        {
            public ResourceManagerImpl(string cacheDir)
                : base(cacheDir)
            {
            }
        };

        /// <summary>
        /// Holds a SigningData, a TimestampData or null. SaveAsAsync chooses the call by the
        /// runtime type and throws InvalidOperationException for any other type. ShouldSaveAs
        /// forces a save-as while this field is non-null.
        /// </summary>
        private object mSigningData;

        public PagedDocument Document 
        {
            get { return mPagedDocument; }
            set 
            {
                // Assigning the instance already held does nothing. Handlers are not moved and any
                // running validation is not cancelled.
                if (value == mPagedDocument)
                {
                    return;
                }

                // Stops signature validation still in progress before the document changes,
                // including when Close sets the document to null.
                DigitalSignaturesHelper.CancelValidation();

                // Detaches the handlers from the outgoing document so it can no longer raise page,
                // label, info or outline notifications into this view model.
                if (mPagedDocument != null)
                {
                    mPagedDocument.DocumentInfoChanged -= OnDocumentInfoChanged;
                    mPagedDocument.Pages.LabelsChanged -= OnPageLabelsChanged;
                    mPagedDocument.Pages.CollectionChanged -= OnPagesChanged;
                    mPagedDocument.Outline.Document.OnOutlineItemInserted -= OnOutlineItemInserted;
                }

                mPagedDocument = value;
                NotifyPropertyChanged(DocumentPropertyName);
                // These properties depend on whether a document is loaded. The pane flags return
                // false while Document is null, and SignatureViewModel wraps the current document,
                // so they are raised along with Document.
                NotifyPropertyChanged(IsThumbnailsViewExpandedPropertyName);
                NotifyPropertyChanged(IsCommentsViewExpandedPropertyName);
                NotifyPropertyChanged(nameof(HasContents));
                NotifyPropertyChanged(nameof(SignatureViewModel));


                if (mPagedDocument != null)
                {
                    mPagedDocument.DocumentInfoChanged += OnDocumentInfoChanged;
                    mPagedDocument.Pages.LabelsChanged += OnPageLabelsChanged;
                    mPagedDocument.Pages.CollectionChanged += OnPagesChanged;
                    mPagedDocument.Outline.Document.OnOutlineItemInserted += OnOutlineItemInserted;

                    // Runs validation only for signed documents, and only when the setting to
                    // verify signatures on open is enabled.
                    if (Document.IsSigned && SettingsHelper.VerifySignaturesOnDocumentOpen)
                    {
                        DigitalSignaturesHelper.ValidateAllSignatures(Document);
                    }
                }
            }
        }

        /// <summary>
        /// Re-raises HasContents and opens the outline pane once the outline has items. It never
        /// closes the pane: if the pane is already open it stays open, and if it is closed and the
        /// first item arrives, HasContents becomes true and the pane opens.
        /// </summary>
        private void OnOutlineItemInserted(object sender, IndexPathEventArgs e)
        {
            NotifyPropertyChanged(nameof(HasContents));
            IsOutlineExpanded = IsOutlineExpanded ? IsOutlineExpanded : HasContents;
        }

        /// <summary>
        /// Reloads the author list from the changed document info, then publishes Authors on the
        /// event aggregator so other view models can pick up the change.
        /// </summary>
        void OnDocumentInfoChanged(object sender, EventArgs e)
        {
            Authors.DocumentAuthors.Load();
            eventAggregator.GetEvent<MiraLor.PubSubEvents.DocumentInfoChangedEvent>().Publish(Authors);
        }

        /// <summary>
        /// Adding or removing pages re-raises CurrentPage so bindings that show the page number or
        /// count read again, even though the stored index has not changed. Move, Replace and Reset
        /// are ignored.
        /// </summary>
        private void OnPagesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                    NotifyPropertyChanged(CurrentPagePropertyName);
                    break;
            }
        }

        /// <summary>
        /// Refreshes the current page only if the changed label range includes it; both ends are
        /// inclusive. With FromPage 2 and ToPage 5, a CurrentPage of 5 raises the notification, but
        /// a CurrentPage of 6 does not.
        /// </summary>
        void OnPageLabelsChanged(object sender, PageRangeEventArgs e)
        {
            if ((e.FromPage <= CurrentPage) && (e.ToPage >= CurrentPage))
            {
                NotifyPropertyChanged(CurrentPagePropertyName);
            }
        }

        /// <summary>
        /// Creating a new document is not offered; New throws NotSupportedException.
        /// </summary>
        public override bool SupportsNew => false;

        /// <summary>
        /// Has no backing field. It reads and writes the default color of the highlight annotation
        /// editor and falls back to yellow when no default is stored.
        /// </summary>
        public System.Windows.Media.Color HighlightColor
        {
            get 
            {
                return AnnotationEditorViewModel.GetDefultPropery<Color>(AnnotationEditorType.Highlight,
                                                        AnnotationEditorViewModel.ColorPropertyName,
                                                        System.Windows.Media.Colors.Yellow);
            }
            set 
            {
                AnnotationEditorViewModel.SetDefaultProperty(AnnotationEditorType.Highlight, 
                                            AnnotationEditorViewModel.ColorPropertyName, 
                                            value);
                NotifyPropertyChanged(HighlightColorPropertyName);
            }
        }

        public int CurrentPage
        {
            get { return mCurrentPageNumber; }
            set
            {
                if (value == mCurrentPageNumber)
                {
                    return;
                }

                mCurrentPageNumber = value;
                NotifyPropertyChanged(CurrentPagePropertyName);
                // Asks WPF to re-evaluate CanExecute on commands, since commands that depend on
                // the current page would otherwise keep stale enabled states.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Raises the change without altering the value, for callers that need bindings to re-read
        /// a page index that has not changed.
        /// </summary>
        internal void FireCurrentPageChangedEvent()
        {
            NotifyPropertyChanged(nameof(CurrentPage));
        }

        public int Columns 
        {
            get
            {
                return mColumns;
            }
            set
            {
                if (mColumns == value)
                {
                    return;
                }

                mColumns = value;
                NotifyPropertyChanged(ColumnsPropertyName);
            }
        }

        /// <summary>
        /// Non-premium, non-trial modes only get the upgrade dialog. Otherwise the insert-pages
        /// dialog chooses where the clipboard image goes, and the image is imported as new pages
        /// only when the dialog is confirmed.
        /// </summary>
        public async Task InsertImageFromClipboard() 
        {
            if(!MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial)
            {
                ShowPremiumFeatureDialog();
                return;
            }

            InsertPictureViewModel insertPictureViewModel = new InsertPictureViewModel(this, LocalizersRegistry.Localize("ImportedClipboardImageLabel"));
            var popup = new Dialogs.InsertPagesDialog
            {
                DataContext = insertPictureViewModel
            };

            if(popup.ShowDialog() == true)
            {
                try
                {
                    ImageImporter importer = new ImageImporter();
                    // Undo is recorded only when the new pages go somewhere other than first or
                    // before the current page; those two positions import without undo.
                    bool withUndo = true;
                    if(insertPictureViewModel.PagePosition == PagePositions.AsFirst || insertPictureViewModel.PagePosition == PagePositions.AsPreviousToCurrent)
                    {
                        withUndo = false;
                    }
                    // The clipboard is read only after the dialog closes, so the image imported is
                    // whatever the clipboard holds at that moment.
                    await importer.Import(System.Windows.Clipboard.GetImage(), this, insertPictureViewModel.GetNewPagesPosition(), withUndo);
                }
                catch (Exception ex)
                {
                    // A cancelled import ends silently; any other failure is reported through
                    // App.HandleError instead of being rethrown.
                    if (!(ex is OperationCanceledException))
                    {
                        App.HandleError(ex, true);
                    }
                }
                
            }
            
        }

        public PageScrollMode PageScrollMode
        {
            get
            {
                return mPageScrollMode;
            }
            set
            {
                if (value == mPageScrollMode)
                {
                    return;
                }

                mPageScrollMode = value;
                NotifyPropertyChanged(PageScrollModePropertyName);
            }
        }

        /// <summary>
        /// Builds a new SignatureViewModel on every read, which is why the Document setter raises
        /// this property's change.
        /// </summary>
        public SignatureViewModel SignatureViewModel => new SignatureViewModel(Document);

        public PdfFileMenuSettingsViewModel PdfFileMenuSettingsViewModel => PdfFileMenuSettingsViewModel.Instance;
        
        protected override void Close()
        {
            // Document is cleared before the old document is closed, so the setter detaches
            // handlers and cancels validation while the document is still open.
            PagedDocument doc = Document;
            Document = null;

            if (doc != null)
            {
                doc.Close();
            }

            if (DeleteFileOnClose)
            {
                // The flag is reset before the delete, so a later Close does not try again. Any
                // delete failure is swallowed.
                DeleteFileOnClose = false;
                try
                {
                    File.Delete(LocalFilePath);
                }
                catch (Exception)
                {
                    // ignore error
                }
            }
        }

        protected override string FileOpenExtensions()
        {
            // Joins two localized filters with "|", the OpenFileDialog separator; the PDF filter
            // comes first and is the default.
            return LocalizersRegistry.Localize("OpenFileDialogFilterPDF") + "|" +
                   LocalizersRegistry.Localize("OpenFileDialogFilterAllFiles");
        }

        protected override string FileSaveExtensions()
        {
            return LocalizersRegistry.Localize("SaveFileDialogFilterPDF");
        }

        /// <summary>
        /// Cached copy kept in the temp folder; RecoverAsync prefers it to the path it is given.
        /// </summary>
        private string CacheFilePath => TempDir + "//cached.pdf";
        
        /// <summary>
        /// When the cached copy exists it is opened in place of filepath; otherwise the original
        /// path is opened. Either way, loading goes through OpenAsync.
        /// </summary>
        protected override Task RecoverAsync(string filepath, string tempDir)
        {
            if (File.Exists(CacheFilePath))
            {
                filepath = CacheFilePath;
            }
            return OpenAsync(filepath, tempDir);
        }
        
        protected override Task<string> SaveAsAsync(string filepath, string fileType)
        {
            FileInfo fi = new FileInfo(filepath);
            
            // Fills the status bar fields before the save starts; the continuation below clears
            // them whatever the outcome.
            OperationDescription = fi.Name;
            OperationState = string.Format(LocalizersRegistry.Localize("SaveFileStatusText"), "");
            OperationProgress = 0;
            OperationProgressVisibility = Visibility.Visible;

            // Progress<T> posts each report to the synchronization context captured here, so
            // OperationProgress is updated on the UI thread.
            Progress<float> progress = new Progress<float>(value =>
                {
                    OperationProgress = 100f * value;
                });

            Task task;
            // Only one path runs per save, with security settings taking precedence over signing,
            // then a plain save. When security settings are used, any pending signing data is left
            // in place for a later save.
            if (mOutputSecuritySettings != null)
            {
                task = Document.SaveAsync(mOutputSecuritySettings, filepath, CancellationToken.None, progress);
                mOutputSecuritySettings = null;
            }
            else if (mSigningData != null)
            {
                if (mSigningData is SigningData)
                {
                    SigningData data = (SigningData)mSigningData;
                    task = Document.SignAsync(data.Cetificate, data.Certify, data.Info, data.Widget, filepath, progress);
                }
                else if (mSigningData is TimestampData)
                {
                    TimestampData data = (TimestampData)mSigningData;
                    task = Document.TimestampAsync(data.Url, filepath, progress);
                }
                else
                {
                    throw new InvalidOperationException("Unsupported mSigningData type:" + mSigningData);
                }

                mSigningData = null;
            }
            else
            {
                // File size reduction is applied only when ReduceFileSize is set and the document
                // is not signed. SupportReduceFileSize reports the same rule to the UI.
                task = Document.SaveAsync(filepath, ReduceFileSize && !Document.IsSigned, false, CancellationToken.None, progress);
            }
            // Runs on the UI context. It clears the status fields, copies the document's modified
            // flag, refreshes command states and stops Close from deleting the file. A fault is
            // rethrown as a localized error; on success the caller receives ".pdf" as the saved
            // extension.
            return task.ContinueWith(t =>
            {
                OperationState = null;
                OperationDescription = null;
                OperationProgressVisibility = Visibility.Collapsed;
                IsModified = Document.IsModified;
                CommandManager.InvalidateRequerySuggested();
                DeleteFileOnClose = false;

                if (t.IsFaulted)
                {
                    RethrowLocalizedError(t.Exception);
                }

                return ".pdf";
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public float OperationProgress
        {
            get { return mOperationProgress; }
            // Raises a change on every assignment, even when the value is the same; the other
            // operation properties skip equal values.
            internal set 
            {
                mOperationProgress = value;
                NotifyPropertyChanged(OperationProgressPropertyName);
            }
        }

        public string OperationState
        {
            get
            {
                return mOperationState;
            }
            internal set
            {
                if (mOperationState == value)
                {
                    return;
                }

                mOperationState = value;
                NotifyPropertyChanged(OperationStatePropertyName);
            }
        }

        public string OperationDescription
        {
            get
            {
                return mOperationDescription;
            }
            internal set
            {
                if (mOperationDescription == value)
                {
                    return;
                }

                mOperationDescription = value;
                NotifyPropertyChanged(OperationDescriptionPropertyName);
            }
        }

        public Visibility OperationProgressVisibility
        {
            get
            {
                return mOperationProgressVisibility;
            }
            internal set
            {
                if (mOperationProgressVisibility == value)
                {
                    return;
                }

                mOperationProgressVisibility = value;
                NotifyPropertyChanged(OperationProgressVisibilityPropertyName);
            }
        }

        protected override Task<string> OpenAsync(string path, string cachedir)
        {
            // The flag is reset before loading, so a failed or cancelled open leaves it cleared.
            IsModified = false;

            // This token exists only so the continuation can end the returned task as Canceled
            // when password entry is abandoned.
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = cancellationTokenSource.Token;
            return PagedDocument.OpenAsync(
                path, 
                new ResourceManagerImpl(cachedir),
                268435456).ContinueWith(t =>
                {
                    // A failed load is rethrown as a localized error before t.Result is touched.
                    if (t.IsFaulted)
                    {
                        RethrowLocalizedError(t.Exception);
                    }

                    // Keeps asking until SetPassword accepts a password or the dialog is
                    // dismissed. A wrong password shows an error naming the current file, then
                    // opens the dialog again.
                    if (t.Result.IsPasswordRequired)
                    {
                        while (true)
                        {
                            PasswordDialog pd = new PasswordDialog();
                            pd.ShowDialog();

                            if (pd.DialogResult == true)
                            {
                                if (t.Result.SetPassword(pd.UserPassword))
                                {
                                    break;
                                }

                                GaldeTix.Show(LocalizersRegistry.Localize("PasswordDialog_WrongPassword") + Environment.NewLine + this.CurrentFile.FileName, LocalizersRegistry.Localize("PasswordDialog_WrongPasswordTitle"), GaldeTixButton.OK, GaldeTixImage.Error);
                            }
                            else
                            {
                                // Closes the half-opened document, then throws
                                // OperationCanceledException with the continuation's own token,
                                // which makes the returned task Canceled rather than Faulted.
                                t.Result.Close();
                                cancellationTokenSource.Cancel();
                                cancellationToken.ThrowIfCancellationRequested();
                                return null;
                            }
                        }
                    }

                    // A document with no pages is rejected with a localized error and is never
                    // assigned to Document.
                    if (t.Result.Pages.Count == 0)
                    {
                        throw new ErrorWithMessageException(((EldaNix)EldaNix.CurrentMSApp).Resources, "DocumentHasNoPagesError");
                    }

                    // The document is assigned only after the password and page checks pass, so
                    // the setter attaches handlers and starts validation only for an accepted
                    // document.
                    Document = t.Result;

                    // The outline pane opens when the opened document has outline entries and
                    // closes when it has none.
                    IsOutlineExpanded = Document.Outline.ChildCount > 0;

                    return ".pdf";
                }, cancellationToken, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override Task New(string tempFolder)
        {
            throw new NotSupportedException();
        }

        public double Zoom
        {
            get { return mZoom; }
            set 
            {
                if (mZoom == value)
                {
                    return;
                }

                mZoom = value;
                NotifyPropertyChanged(ZoomPropertyName);
            }
        }

        void RethrowLocalizedError(Exception e)
        {
            // Tells the application error handler whether a document is currently loaded.
            App.RethrowLocalizedError(e, Document != null);
        }

        public string HighlightedText
        {
            get
            {
                return mHighlightedText;
            }
            set
            {
                // Raises a change on every assignment, with no equality check.
                mHighlightedText = value;
                NotifyPropertyChanged(HighlightedTextPropertyName);
            }
        }

        public DocumentViewTouchMode TouchMode
        {
            get { return mTouchMode; }
            set 
            {
                // Any assignment switches snapshot mode off, including one that keeps the same
                // mode.
                IsSnapshotModeActivated = false;

                if (mTouchMode == value)
                {
                    return;
                }

                // IsCommentsViewExpanded reads false in EditText, so its value is captured before
                // the change and re-raised only if it differs afterwards. For example, going from
                // Select to EditText with comments open changes true to false and raises the
                // change.
                bool isCommentsViewExpanded = IsCommentsViewExpanded;

                mTouchMode = value;
                NotifyPropertyChanged(nameof(TouchMode));

                // The page object properties pane opens on entering EditText and closes on
                // switching to any other mode.
                IsPageObjectPropertiesExpanded = value == DocumentViewTouchMode.EditText;

                if (isCommentsViewExpanded != IsCommentsViewExpanded)
                {
                    NotifyPropertyChanged(nameof(IsCommentsViewExpanded));
                }
            }
        }

        protected override Task<BitmapSource> GenerateThumbnail(Drawing.Size maxSizePx)
        {
            var page0 = Document?.Pages?[0];
            if (page0 == null)
            {
                return null;
            }
            
            // Fits the first page inside the box while keeping its aspect ratio. With a 256x256
            // box and a 612x792 page, 256/612 gives a height of about 331, which is too tall, so
            // the scale becomes 256/792 and the result is about 197x256.
            double scale = maxSizePx.Width / page0.Width;
            if (scale * page0.Height > maxSizePx.Height)
            {
                scale = maxSizePx.Height / page0.Height;
            }

            // The (int) casts truncate the scaled size toward zero.
            PageFragment frag = new PageFragment(maxSizePx.Width, maxSizePx.Height,
                0, 0,
                (int)(scale * page0.Width), (int)(scale * page0.Height));

            // Renders images, vector drawings and text into the thumbnail.
            LoadContentFlags flags = LoadContentFlags.Images | LoadContentFlags.Drawings | LoadContentFlags.Text;
            return frag.LoadAsync(page0, flags, CancellationToken.None).ContinueWith(task =>
            {
                // Reading task.Result rethrows a load failure wrapped in an AggregateException.
                return task.Result.ImageSource;
            });
        }

        public Task ExportToXpsAsync(XpsEncoder encoder, List<PageRange> pageRanges, string path)
        {
            FileInfo fi = new FileInfo(path);

            // Shows the status fields and creates a cancellation source, which enables
            // CancelCommand for the duration of the export.
            OperationDescription = fi.Name;
            OperationState = LocalizersRegistry.Localize("ExportFileStatusText");
            OperationProgress = 0;
            OperationProgressVisibility = Visibility.Visible;

            mCancellationTokenSource = new CancellationTokenSource();

            Progress<double> progress = new Progress<double>(value =>
            {
                OperationProgress = 100f * (float)value;
            });

            // Called on the document before the encoder reads it.
            Document.RequestSaveChanges();
            Task result = encoder.CreateXpsDocumentAsync(Document, pageRanges, path, progress, mCancellationTokenSource.Token);

            // Clears the status fields and the cancellation source on the UI context after the
            // export ends, whether it succeeded, failed or was cancelled.
            result.ContinueWith(task =>
                {
                    OperationDescription = null;
                    OperationState = null;
                    OperationProgressVisibility = Visibility.Collapsed;
                    mCancellationTokenSource = null;
                },
                TaskScheduler.FromCurrentSynchronizationContext());

            // Returns the encoder's task, not the cleanup continuation. Callers therefore see the
            // export's own fault or cancellation, and may resume before the status fields are
            // cleared.
            return result;
        }

        public override bool SupportsExportToPDF => false;

        /// <summary>
        /// The command is built on first use with OnCancelOperation and CanCancelOperation.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (mCancelCommand == null)
                {
                    mCancelCommand = new DelegateCommand(
                        OnCancelOperation, CanCancelOperation);
                }

                return mCancelCommand;
            }
        }
        
        /// <summary>
        /// True only between the start and the end of an XPS export.
        /// </summary>
        bool CanCancelOperation(object obj)
        {
            return (mCancellationTokenSource != null);
        }

        void OnCancelOperation(object obj)
        {    
            // Signals cancellation to the running XPS export through the token passed to the
            // encoder.
            mCancellationTokenSource.Cancel();
        }

        public bool HasCoverPage
        {
            get { return mHasCoverPage; }
            set 
            {
                // Raises a change on every assignment.
                mHasCoverPage = value;
                NotifyPropertyChanged(HasCoverPagePropertyName);
            }
        }

        public bool HasContents
        {
            // A null document makes the comparison false, so this reads false with no document
            // loaded.
            get { return Document?.Outline.ChildCount > 0; }
        }

        public bool IsOutlineExpanded
        {
            get { return mIsOutlineExpanded; }
            set 
            {
                mIsOutlineExpanded = value;
                NotifyPropertyChanged(IsOutlineExpandedPropertyName);
            }
        }

        public bool IsThumbnailsViewExpanded
        { 
            // Reads false with no document. Otherwise it reads the stored setting, defaulting to
            // true when the setting holds no bool.
            get 
            {
                if (Document == null)
                {
                    return false;
                }

                return (RenriNia.Settings.PDF.IsThumbnailsViewExpanded as bool?)
                    ?? true;
            }
            set
            {
                // The choice is written to application settings, so it carries over to other
                // documents.
                RenriNia.ChangeSettings(settings =>
                {
                    settings.PDF.IsThumbnailsViewExpanded = value;
                    return true;
                });
                NotifyPropertyChanged(IsThumbnailsViewExpandedPropertyName);
            }
        }

        public bool IsCommentsViewExpanded
        {
            get 
            {
                // Also reads false in EditText mode, which TouchMode accounts for when it raises
                // this property's change.
                if (Document == null || TouchMode == DocumentViewTouchMode.EditText)
                {
                    return false;
                }

                return (RenriNia.Settings.PDF.IsCommentsViewExpanded as bool?)
                    ?? true;
            }
            set
            {
                RenriNia.ChangeSettings(settings =>
                {
                    settings.PDF.IsCommentsViewExpanded = value;
                    return true;
                });

                NotifyPropertyChanged(IsCommentsViewExpandedPropertyName);
            }
        }

        /// <summary>
        /// Read only by the plain save path in SaveAsAsync, and ignored there for signed documents.
        /// </summary>
        public bool ReduceFileSize
        {
            get;
            set;
        }

        public bool SupportReduceFileSize => (Document != null && !Document.IsSigned);


        public bool IsSnapshotModeActivated
        {
            get
            {
                return mIsInSnapshotMode;
            }
            set
            {
                // Equal values are ignored, so setting this repeatedly, as TouchMode does, raises
                // no change.
                if (IsSnapshotModeActivated == value)
                {
                    return;
                }
                mIsInSnapshotMode = value;
                NotifyPropertyChanged(nameof(IsSnapshotModeActivated));
            }
        }
                
        public bool IsDigitalSignaturesViewExpanded
        {
            set
            {
                if (mIsDigitalSignaturesViewExpanded == value)
                {
                    return;
                }

                mIsDigitalSignaturesViewExpanded = value;
                NotifyPropertyChanged(IsDigitalSignaturesViewExpandedPropertyName);
            }
            get { return mIsDigitalSignaturesViewExpanded; }
        }

        public bool IsPageObjectPropertiesExpanded
        {
            set
            {
                if (mIsPageObjectPropertiesExpanded == value)
                {
                    return;
                }

                mIsPageObjectPropertiesExpanded = value;
                NotifyPropertyChanged(nameof(IsPageObjectPropertiesExpanded));
            }
            get
            {
                // The stored flag takes effect only in EditText mode; in any other mode the getter
                // reads false.
                return mIsPageObjectPropertiesExpanded && TouchMode == DocumentViewTouchMode.EditText;
            }
        }

        public bool IsInsertingAnnotation
        {
            get
            {
                return mInsertingAnnotation;
            }
            set
            {
                if (IsInsertingAnnotation == value)
                {
                    return;
                }

                mInsertingAnnotation = value;
                NotifyPropertyChanged(IsInsertingAnnotationPropertyName);
            }
        }

        protected override string DriveRecentFilesApplicationName => "pdf";

        /// <summary>
        /// Save dialog that hosts a control for the reduce-file-size option.
        /// </summary>
        public override SaveFileDialog SaveFileDialog() => new MiraLor.Controls.CustomSaveDialog.CustomSaveFileDialog(
            new MiraLor.Controls.CustomSaveDialog.SpecificSaveDilaogControls.ReduceFileSizeControlHost(),
            124, 56).Dialog;

        /// <summary>
        /// Password changes are not handled here; encryption is applied through
        /// UpdateSecurityHandler and the next save.
        /// </summary>
        public override bool RemoveProtection(string password) {
            throw new InvalidOperationException();
        }

        public override void ProtectDocument(string password) {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Only stores the settings. Nothing is written until the next SaveAsAsync, which uses them
        /// once.
        /// </summary>
        public void UpdateSecurityHandler(string userPassword, string ownerPassword, int permissions, bool encryptMetadata, CryptMethod encryptionMethod) 
        {
            mOutputSecuritySettings = new SecuritySettings(
                userPassword, ownerPassword, permissions, encryptMetadata, encryptionMethod);
        }

        /// <summary>
        /// Replaces any pending timestamp request, since both share mSigningData.
        /// </summary>
        public void SetSigningParams(X509Certificate2 certificate, bool certify, SigningInfo info, SignatureWidget widget)
        {
            mSigningData = new SigningData(certificate, certify, info, widget);
        }


        /// <summary>
        /// Replaces any pending signing request; no user name or password is stored.
        /// </summary>
        public void SetSigningParams(Uri timestampServerUrl)
        {
            mSigningData = new TimestampData(timestampServerUrl, null, null);
        }

        /// <summary>
        /// Drops any pending signing or timestamp request, so the next save is plain and
        /// ShouldSaveAs no longer forces save-as.
        /// </summary>
        public void ResetSigningParams()
        {
            mSigningData = null;
        }

        /// <summary>
        /// Returns null with no document. Otherwise the order is: editable title, subject and
        /// keywords; creator, producer and dates only when they are not blank; version, file size
        /// and page count; page size; then a restrictions header with one allowed or not-allowed
        /// row per permission.
        /// </summary>
        public override FileMenuDocumentProperties GetDocumentProperties()
        {
            if (Document == null)
                return null;

            FileMenuDocumentProperties properties = new FileMenuDocumentProperties();
            var propertyItems = new BindingList<FileMenuInfoPropertyViewModel>();
            properties.PropertyItems = propertyItems;

            // TryGetDocumentProperty reports read errors and falls back to an empty string, so an
            // editable row is always added.
            string title = TryGetDocumentProperty(TitleProperty);
            PdfEditableInfoPropertyViewModel titleVM = new PdfEditableInfoPropertyViewModel(
                                                                        LocalizersRegistry.Localize("miFileMenuInfoTitle"), title,
                                                                        TitleProperty, this);
            propertyItems.Add(titleVM);

            string subject = TryGetDocumentProperty(SubjectProperty);
            PdfEditableInfoPropertyViewModel subjectVM = new PdfEditableInfoPropertyViewModel(
                                                                       LocalizersRegistry.Localize("miFileMenuInfoSubject"), subject,
                                                                        SubjectProperty, this);
            propertyItems.Add(subjectVM);

            string keywords = TryGetDocumentProperty(KeywordsProperty);
            PdfEditableInfoPropertyViewModel keywordsVM = new PdfEditableInfoPropertyViewModel(
                                                                        LocalizersRegistry.Localize("FileMenuInfoKeywords"), keywords,
                                                                        KeywordsProperty, this);
            propertyItems.Add(keywordsVM);

            // Read directly rather than through TryGetDocumentProperty, so a read failure here
            // propagates to the caller.
            string apllication = Document.GetDocInfoPropertyAsString(CreatorProperty);
            if (!string.IsNullOrWhiteSpace(apllication))
            {
                FileMenuInfoPropertyViewModel appVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("miFileMenuInfoApplication"),
                        PropertyValue = apllication
                    };

                propertyItems.Add(appVM);
            }

            string producer = Document.GetDocInfoPropertyAsString(ProducerProperty);
            if (!string.IsNullOrWhiteSpace(producer))
            {
                FileMenuInfoPropertyViewModel producerVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("miFileMenuInfoProducer"),
                        PropertyValue = producer
                    };

                propertyItems.Add(producerVM);
            }

            string dateCreated = Document.GetDocInfoPropertyAsString(CreationDateProperty);
            if (!string.IsNullOrWhiteSpace(dateCreated))
            {
                try
                {
                    // If parsing throws, the raw date string from the document is shown unchanged.
                    DateTime dt = DocumentInfo.TryParseDate(dateCreated);
                    dateCreated = dt.ToLongDateString();
                }
                catch { }


                FileMenuInfoPropertyViewModel dateCreatedVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("miFileMenuInfoCreated"),
                        PropertyValue = dateCreated
                    };

                propertyItems.Add(dateCreatedVM);
            }


            string dateModified = Document.GetDocInfoPropertyAsString(ModDateProperty);
            if (!string.IsNullOrWhiteSpace(dateModified))
            {
                // reformat date if possible
                try
                {
                    DateTime dt = DocumentInfo.TryParseDate(dateModified);
                    dateModified = dt.ToLongDateString();
                }
                catch { }



                FileMenuInfoPropertyViewModel dateModifiedVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("miFileMenuInfoLastModified"),
                        PropertyValue = dateModified
                    };

                propertyItems.Add(dateModifiedVM);

            }

            FileMenuInfoPropertyViewModel docVersionVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("miFileMenuInfoPDFVersion"),
                        PropertyValue = Document.Version
                    };

            propertyItems.Add(docVersionVM);

            // The size comes from the file at LocalFilePath on disk, not from the document in
            // memory.
            FileInfo fileInfo = new FileInfo(LocalFilePath);
            FileMenuInfoPropertyViewModel docSizeVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("miFileMenuInfoSize"),
                        PropertyValue = fileInfo.Length.ToKBytesString(1)
                    };

            propertyItems.Add(docSizeVM);

            FileMenuInfoPropertyViewModel docPagesVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("miFileMenuInfoPages"),
                        PropertyValue = Document.Pages.Count.ToString()
                    };

            propertyItems.Add(docPagesVM);

            // Adds the page size row only when CurrentPage is a valid index into Pages.
            if (Document != null && Document.Pages != null && CurrentPage < Document.Pages.Count)
            {
                UnitConverter unitConvert = new UnitConverter();
                unitConvert.ValueType = UnitType.Inch;
                PDF.Page currentPage = Document.Pages[CurrentPage];

                if (currentPage != null)
                {
                    // PDF user space has 72 units per inch, scaled by UserUnit. A 612-unit width
                    // with a UserUnit of 1 gives 8.5, which the converter formats as an inch
                    // string.
                    object width = unitConvert.Convert(currentPage.Width * currentPage.UserUnit / 72.0f, typeof(string), null, null);
                    object height = unitConvert.Convert(currentPage.Height * currentPage.UserUnit / 72.0f, typeof(string), null, null);

                    FileMenuInfoPropertyViewModel pageSizeVM =
                        new FileMenuInfoPropertyViewModel()
                        {
                            PropertyName = LocalizersRegistry.Localize("miFileMenuInfoPageSize"),
                            PropertyValue = string.Format("{0} x {1}", width, height)
                        };

                    propertyItems.Add(pageSizeVM);
                }

            }

            // Document Restrictions summary
            propertyItems.Add(new FileMenuInfoHeaderItem() { PropertyHeader = LocalizersRegistry.Localize("FileMenuInfoDocumentRestrictionsSummary") });

            FileMenuInfoPropertyViewModel printingVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("DocumentRestrictionPrinting"),
                        PropertyValue = GetDocumentPermissionStateText(Permissions.PrintInternationalRepresentation)
                    };

            propertyItems.Add(printingVM);

            FileMenuInfoPropertyViewModel assemblyVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("DocumentRestrictionDocumentAssembly"),
                        PropertyValue = GetDocumentPermissionStateText(Permissions.RevisionControl)
                    };

            propertyItems.Add(assemblyVM);

            FileMenuInfoPropertyViewModel contentCopyVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("DocumentRestrictionContentCopying"),
                        PropertyValue = GetDocumentPermissionStateText(Permissions.CopyContent)
                    };

            propertyItems.Add(contentCopyVM);

            // Shown as allowed when either bit is set, because the check is not inclusive.
            FileMenuInfoPropertyViewModel accessibilityVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("DocumentRestrictionContentCopyingForAccessibility"),
                        PropertyValue = GetDocumentPermissionStateText(Permissions.ExtractTextAndGraphics | Permissions.CopyContent)
                    };

            propertyItems.Add(accessibilityVM);

            // Inclusive check, so page extraction shows as allowed only when both RevisionControl
            // and CopyContent are set.
            FileMenuInfoPropertyViewModel pageExtractionVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("DocumentRestrictionPageExtraction"),
                        PropertyValue = GetDocumentPermissionStateText(Permissions.RevisionControl | Permissions.CopyContent, true)
                    };

            propertyItems.Add(pageExtractionVM);

            FileMenuInfoPropertyViewModel commentsVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("DocumentRestrictionCommenting"),
                        PropertyValue = GetDocumentPermissionStateText(Permissions.AddOrModifyAnnots)
                    };

            propertyItems.Add(commentsVM);

            FileMenuInfoPropertyViewModel fillFormsVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("DocumentRestrictionFillInForms"),
                        PropertyValue = GetDocumentPermissionStateText(Permissions.FillInExistingFields)
                    };

            propertyItems.Add(fillFormsVM);

            FileMenuInfoPropertyViewModel signingVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("DocumentRestrictionSigning"),
                        PropertyValue = GetDocumentPermissionStateText(Permissions.SignDocument)
                    };

            propertyItems.Add(signingVM);

            FileMenuInfoPropertyViewModel signExistingVM =
                    new FileMenuInfoPropertyViewModel()
                    {
                        PropertyName = LocalizersRegistry.Localize("DocumentRestrictionCreateFormFields"),
                        PropertyValue = GetDocumentPermissionStateText(Permissions.CreateFormFields)
                    };

            propertyItems.Add(signExistingVM);

            return properties;
        }

        /// <summary>
        /// Returns an empty string when the read throws, after reporting the error.
        /// </summary>
        private string TryGetDocumentProperty(string property)
        {
            string prop = string.Empty;
            try
            {
                prop = Document.GetDocInfoPropertyAsString(property);
            }
            catch (Exception ex)
            {
                App.HandleError(ex, true);
            }
            return prop;
        }
        
        public void StoreDocumentProperty(string property, string value)
        {
            // Does nothing with no document. Only Title, Subject and Keywords are accepted; any
            // other key throws ArgumentException.
            if (Document != null)
            {
                switch (property)
                {
                    case TitleProperty:
                        Document.SetTitle(value);
                        break;
                    case SubjectProperty:
                        Document.SetSubject(value);
                        break;
                    case KeywordsProperty:
                        Document.SetKeywords(value);
                        break;
                    default:
                        throw new ArgumentException(string.Format("Property is not supperted: \"{0}\"", property));
                }
            }
        }
        
        public override bool CanOverrideLocalFile()
        {
            // Delegates the overwrite check for the local file to PDF.Utils.
            return PDF.Utils.CanOverrideFile(LocalFilePath);
        }

        private string GetDocumentPermissionStateText(PDF.Permissions permissions, bool inclusive = false)
        {
            // Without inclusive, any one of the requested bits counts as allowed; with it, every
            // bit must be set. For example, asking for RevisionControl|CopyContent when only
            // CopyContent is set gives allowed in the first case and not allowed in the second.
            bool set = false;
            if (inclusive)
                set = (Document.Permissions & permissions) == permissions;
            else
                set = (Document.Permissions & permissions) != 0;

            if (set)
            {
                return LocalizersRegistry.Localize("DocumentOperationAllowed");
            }
            else
            {
                return LocalizersRegistry.Localize("DocumentOperationNotAllowed");
            }
        }

        public override List<string> DocumentAuthors
        {
            get
            {
                // The list returned is never empty. When no authors are found, a localized
                // unknown-author entry is added.
                List<string> documentAuthors = TryGetDocumentAuthors() ?? new List<string>();
                if (documentAuthors.Count() == 0)
                {
                    string unknownAuthor = LocalizersRegistry.Localize("UnknownAuthor");
                    documentAuthors.Add(unknownAuthor);
                }
                return documentAuthors;

            }
            set 
            {
                // Passes the list straight to the document.
                Document.SetAuthors(value);
            }
        }

        private List<string> TryGetDocumentAuthors()
        {
            try
            {
                // Returns null when there is no document; the getter above then starts from an
                // empty list.
                return Document?.GetDocInfoPropertyAsList(AuthorProperty);
            }
            catch (Exception ex)
            {
                // On failure the error is reported and an empty list is returned, which the getter
                // then fills with the unknown-author entry.
                App.HandleError(ex, true);
                return new List<string>();
            }
        }

        /// <summary>
        /// When set, Close deletes the file at LocalFilePath. Both Close and a completed
        /// SaveAsAsync clear it.
        /// </summary>
        public bool DeleteFileOnClose { get; internal set; }

        /// <summary>
        /// Shows only progress, with no state or description text. The continuation hides it on the
        /// UI context and rethrows any fault wrapped in a new AggregateException, so the returned
        /// task faults too.
        /// </summary>
        public Task SaveRevision(int size, string path)
        {
            OperationProgress = 0;
            OperationProgressVisibility = Visibility.Visible;

            Progress<float> progress = new Progress<float>(value =>
            {
                OperationProgress = 100f * value;
            });

            return Document.SaveRevisionAsync(path, size, CancellationToken.None, progress).ContinueWith(t =>
            {
                OperationProgressVisibility = Visibility.Collapsed;

                if (t.IsFaulted)
                {
                    AggregateException e = t.Exception;
                    throw new AggregateException(e);
                }
            },

            TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Keeps the last gallery result alive until the next gallery opens, which disposes it.
        /// </summary>
        private DisposableList<ImageResult> images;

        public ImageResult InsertOnlinePicture()
        {
            // Only these JPEG, PNG and BMP MIME types are offered in the gallery.
            var supportedTypes = new string[] { "image/jpg", "image/jpeg", "image/png", "image/bmp" };

            bool saveUsageRights = true;

            // Frees the previous results before a new gallery replaces them.
            images?.Dispose();
            images = OnlineImageSearch.OnlineGallery.ShowGallery(supportedTypes, saveUsageRights);
                
            // only the first value is taken
            return images.FirstOrDefault();
        }

        public override bool ShouldSaveAs()
        {
            // A pending signing or timestamp request forces save-as; pending security settings do
            // not.
            return base.ShouldSaveAs() || mSigningData != null;
        }

        public void ShowPremiumFeatureDialog()
        {
            // Upgrade prompt for editing features, shown modally. InsertImageFromClipboard uses it
            // for modes that are neither premium nor trial.
            new MiraLor.PremiumFeatureDialog
            {
                Feature = LocalizersRegistry.Localize("EditPdfDialogTitle"),
                Message = LocalizersRegistry.Localize("EditPdfDialogMessage2"),
                UpgradeButtonCommandParameter = "EditPDFDocument"

            }.ShowDialog();
        }


        /// <summary>
        /// Last draw tool chosen; it starts as "FreeDraw" and raises a change only when the value
        /// differs.
        /// </summary>
        public string LastUsedDrawCommandId
        {
            get
            {
                return mLastUsedDrawCommandId;
            }

            set
            {
                if (value != mLastUsedDrawCommandId)
                {
                    mLastUsedDrawCommandId = value;
                    this.NotifyPropertyChanged(LastUsedDrawCommandIdPropertyName);
                }
            }
        }

    }

}
