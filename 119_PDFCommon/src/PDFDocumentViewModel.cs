/*
 * Presents one open PDF to a WPF document window. The PagedDocument assigned to Document is the
 * shared state: its setter detaches handlers from the previous document and attaches them to the
 * new one, and those handlers turn page, outline, info and property changes into change
 * notifications and window banderols. Open, save, save-copy, revision save and XPS export run
 * asynchronously. They report through the OperationProgress, OperationState, OperationDescription
 * and OperationProgressVisibility properties and reset them in a continuation on the UI context.
 * Security settings, signing or timestamp data and the flatten flag must be staged before
 * SaveAsAsync, which uses the first one that applies and then clears it.
 */
using CommonServiceLocator;
using QuareFen;
using QuareFen.Framework.Wpf;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Logging;
using QuareFen.Telemetry;
using QuareFen.Wpf;
using MiraLor;
using MiraLor.Banderols.UI.RecognizeTextBanderol;
using MiraLor.Banderols.UI.RestrictionsInfoBanderol;
using MiraLor.Cloud;
using MiraLor.Controls.CustomSaveDialog;
using MiraLor.Controls.CustomSaveDialog.SpecificSaveDilaogControls;
using MiraLor.LockedFeatures;
using MiraLor.Utils.Analytics;
using MiraLor.ViewModels;
using OfficeSuite.Localization;
using OfficeSuite.BrivoVia.Data;
using OnlineImageSearch;
using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using PDF.Controls.Collections;
using PDF.Controls.Converters;
using PDFCommon.BanderolsHelpers;
using PDFCommon.Dialogs;
using PDFCommon.DialogServices;
using PDFCommon.DialogServices.Parameters;
using PDFCommon.DialogServices.Results;
using PDFCommon.Utils;
using PDFCommon.ViewModels;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Annotation = PDF.Annotation;
using Page = PDF.Page;

namespace PDFCommon
{
	/// <summary>
	/// Extends the base office view model with PDF-specific document state, side-bar panel flags,
	/// save variants, file-info properties and OCR launching.
	/// </summary>
	public class PdfDocumentViewModel : OfficeDocumentViewModel
	{
		/// <summary>
		/// Names passed to NotifyPropertyChanged. Each string must equal the name of the property
		/// it announces, or bindings to that property will not refresh.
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
		public static readonly string IsDigitalSignaturesViewExpandedPropertyName = nameof(IsDigitalSignaturesViewExpanded);
		/// <summary>
		/// Holds signing parameters staged by SetSigningParams. SaveAsAsync passes them to
		/// SignAsync on the next save and then discards them.
		/// </summary>
		private class SigningData
		{
			public X509Certificate2 Cetificate { get; private set; }
			public bool Certify { get; private set; }
			public SigningInfo Info { get; private set; }
			public SignatureWidget Widget { get; private set; }

			public SigningData(X509Certificate2 certificate, bool certify, SigningInfo info,
				SignatureWidget widget)
			{
				Cetificate = certificate;
				Certify = certify;
				Info = info;
				Widget = widget;
			}
		}

		/// <summary>
		/// Holds timestamp parameters staged by the Uri overload of SetSigningParams, which passes
		/// null for both credentials. SaveAsAsync reads only Url from this object.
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
		public static readonly string AuthorProperty = "Author";
		/// <summary>
		/// Read by SaveFileDialog to choose between the custom save dialog with the
		/// reduce-file-size control and the base dialog.
		/// </summary>
		public bool ShouldShowReduceFileSizeCheckbox { get; set; } = true;

		/// <summary>
		/// Starts at 100.0. The float literal widens to double.
		/// </summary>
		private double mZoom = 100.0f;

		private int mCurrentPageNumber;
		private string mHighlightedText;
		private float mOperationProgress;
		private string mOperationState;
		private string mOperationDescription;
		private Visibility mOperationProgressVisibility = Visibility.Collapsed;
		private bool mIsInSnapshotMode;
		private DocumentViewInteractionMode mTouchMode = DocumentViewInteractionMode.Scroll;
		private ICommand mCancelCommand;
		/// <summary>
		/// Assign this field only through the CancelationTokenSource property, so that
		/// CommandIsCancelable and CancelCommand are re-notified.
		/// </summary>
		private CancellationTokenSource mCancellationTokenSource;
		private bool mHasCoverPage;
		private bool mIsOutlineExpanded;

		private bool mIsDigitalSignaturesViewExpanded = false;
		private bool islayersViewExpanded = false;
		private bool isAttachmentsViewExpanded = false;
		private bool mInsertingAnnotation;
		private int mColumns = 1;
		private PageScrollMode mPageScrollMode = PageScrollMode.Disabled;
		private string mMouseCoordinates;
		private PagedDocument mPagedDocument;
		private SecuritySettings mOutputSecuritySettings;

		/// <summary>
		/// Holds either a SigningData or a TimestampData, or null when nothing is staged.
		/// SaveAsAsync chooses the save call by the runtime type of this object.
		/// </summary>
		private object mSigningData;
		/// <summary>
		/// One-shot flag: SaveAsAsync clears it as soon as it starts the flattening save.
		/// </summary>
		private bool mShouldFlatten;
		private SignatureViewModel mSignatureViewModel;
		private string lastRadioButtonName;
		private Page page;
		private bool isPreviewVisible;
		protected IGA4Analytics ga4Analytics;
		private bool reduceFileSize;
		protected Attachments.AttachmentsSideBarViewModel attachmentsSideBarViewModel;
		/// <summary>
		/// Kept so that the previous gallery result can be disposed before the gallery is shown
		/// again.
		/// </summary>
		private DisposableList<ImageResult> images;

		private Annotation selectedAnnotation;

		private bool isHighlightModeActivated =false;

		/// <summary>
		/// Starts as "FreeDraw" until a draw command sets another id.
		/// </summary>
		private string mLastUsedDrawCommandId = "FreeDraw";
		private IEnumerable<PageRange> selectedRanges;
		private bool hasActiveAnnotationView = false;

		/// <summary>
		/// Raised by CloseAsyncCore while Document is still set and before the underlying document
		/// is closed.
		/// </summary>
		public event EventHandler WillCloseDocument;

		/// <summary>
		/// Creates the signature view model with a null document, so SignatureViewModel has a value
		/// before any document is opened.
		/// </summary>
		public PdfDocumentViewModel(DocumentViewModelDependencies dependencies)
			: base(dependencies)
		{
			PreferredInteractionMode = DocumentViewInteractionMode.Scroll;
			mSignatureViewModel = CreateSignatureViewModel(null);
			ga4Analytics = ServiceLocator.Current.GetInstance<IGA4Analytics>();
		}

		
		/// <summary>
		/// The setter runs in a fixed order. It cancels signature validation, unhooks the old
		/// document and removes its banderols, then assigns the new document and notifies every
		/// property that depends on it. Next it rebuilds the signature and attachments models, then
		/// hooks the new document, optionally validates signatures and updates the restrictions
		/// banderol.
		/// </summary>
		public PagedDocument Document
		{
			get { return mPagedDocument; }

			set
			{
				// Assigning the current document again does nothing, so handlers are never
				// attached twice.
				if (value == mPagedDocument)
				{
					return;
				}

				// Stops signature validation that may still be running for the outgoing document
				// before the document is swapped.
				DigitalSignaturesHelper.CancelValidation();

				if (mPagedDocument != null)
				{
					mPagedDocument.DocumentInfoChanged -= OnDocumentInfoChanged;

					mPagedDocument.Pages.LabelsChanged -= OnPageLabelsChanged;
					mPagedDocument.Pages.CollectionChanged -= OnPagesChanged;
					// OnFirstPagesChanged may still be attached if the old document never received
					// an added or replaced page, so it is removed here as well.
					mPagedDocument.Pages.CollectionChanged -= OnFirstPagesChanged;
					mPagedDocument.Outline.Document.OutlineItemInserted -= OnOutlineItemInserted;

					mPagedDocument.PropertyChanged -= OnDocumentPropertyChanged;

					// Both banderols describe the outgoing document, so they are cleared before
					// any new document is shown.
					PDFApplication.WindowViewModel.BanderolsViewModel.RemoveBanderol<RestrictionsInfoBanderolViewModel>();
					PDFApplication.WindowViewModel.BanderolsViewModel.RemoveBanderol<RecognizeTextBanderolViewModel>();
				}

				mPagedDocument = value;

				NotifyPropertyChanged(DocumentPropertyName);
				NotifyPropertyChanged(IsThumbnailsViewExpandedPropertyName);
				NotifyPropertyChanged(IsCommentsViewExpandedPropertyName);
				NotifyPropertyChanged(nameof(HasContents));

				SignatureViewModel = CreateSignatureViewModel(value);

				NotifyPropertyChanged(nameof(IslayersViewExpanded));
				NotifyPropertyChanged(nameof(OptionalItems));
				NotifyPropertyChanged(nameof(IsAttachmentsViewExpanded));
				NotifyPropertyChanged(nameof(IsCoverPageEnabled));

				NotifyPropertyChanged(nameof(HasPages));
				// Disposing and nulling the cached side-bar model makes the AttachmentsSideBarVM
				// getter build a fresh one for the new document.
				attachmentsSideBarViewModel?.Dispose();
				attachmentsSideBarViewModel = null;
				// Raising AttachmentsSideBarVM makes its getter run again, which builds the
				// side-bar model for the new document when the panel is expanded.
				NotifyPropertyChanged(nameof(AttachmentsSideBarVM));

				if (mPagedDocument != null)
				{
					mPagedDocument.DocumentInfoChanged += OnDocumentInfoChanged;
					mPagedDocument.Pages.LabelsChanged += OnPageLabelsChanged;
					mPagedDocument.Pages.CollectionChanged += OnPagesChanged;
					// OnFirstPagesChanged detaches itself after the first page is added or
					// replaced, so the recognize-text check runs once per assigned document.
					mPagedDocument.Pages.CollectionChanged += OnFirstPagesChanged;
					mPagedDocument.Outline.Document.OutlineItemInserted += OnOutlineItemInserted;
					mPagedDocument.PropertyChanged += OnDocumentPropertyChanged;

					// Signatures are validated on open only when the document is signed and the
					// user setting asks for it.
					if ((Document.IsSigned) && (SettingsHelper.VerifySignaturesOnDocumentOpen))
					{
						DigitalSignaturesHelper.ValidateAllSignatures(Document);
					}

					AddRestrictinsInfoBanderolIfNeeded();
				}
			}
		}

		/// <summary>
		/// Returns true only when the effective permissions include the GeneralModify bit. With no
		/// document or no underlying document, it returns false.
		/// </summary>
		public bool IsOcrEnabled ()
		{
			var doc = Document?.Document;
			if (doc == null)
				return false;
			return ((doc.EffectivePermissions & Permissions.GeneralModify) != 0);
		}

		protected virtual RestrictionsInfoBanderolHelper CreateRestrictionsInfoBanderolHelper()
		{
			return new RestrictionsInfoBanderolHelper(Document);
		}

		/// <summary>
		/// Dispatches on the name of the document property that changed. Names not listed here are
		/// ignored.
		/// </summary>
		private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(PagedDocument.IsProcessingScript))
			{
				// Makes WPF re-evaluate CanExecute for its commands while script processing starts
				// or stops.
				CommandManager.InvalidateRequerySuggested();
			}
			else if (e.PropertyName == nameof(PagedDocument.SignaturesStatus))
			{
				AddRestrictinsInfoBanderolIfNeeded();
				// A change in signature status can change both banderols. On an empty page list
				// FirstOrDefault yields null, and the recognize-text banderol is then removed.
				AddRecognizeTextBanderolIfNeeded(Document.Pages.FirstOrDefault());
			}
			else if (e.PropertyName == nameof(PagedDocument.EffectivePermissions))
			{
				// SupportReduceFileSize depends on EffectivePermissions, so its binding is
				// refreshed here.
				RaisePropertyChanged(nameof(SupportReduceFileSize));
			}
		}

		/// <summary>
		/// The helper decides whether the banderol is shown. The banderol is added when
		/// ShouldDisplay is true and removed otherwise, so it tracks the current state after each
		/// call.
		/// </summary>
		private void AddRestrictinsInfoBanderolIfNeeded()
		{
			var helper = CreateRestrictionsInfoBanderolHelper();
			if (helper.ShouldDisplay)
			{
				var banderolVM = new RestrictionsInfoBanderolViewModel
				{
					Command = helper.Command,
					Description = helper.Description,
					IsSigned = helper.IsSigned,
					Icon = helper.Icon
				};
				PDFApplication.WindowViewModel.BanderolsViewModel.AddBanderol(banderolVM);
			}
			else
			{
				PDFApplication.WindowViewModel.BanderolsViewModel.RemoveBanderol<RestrictionsInfoBanderolViewModel>();
			}
		}

		/// <summary>
		/// Called whenever an outline item is inserted.
		/// </summary>
		private void OnOutlineItemInserted (object sender, IndexPathEventArgs e)
		{
			NotifyPropertyChanged("HasContents");
			// Expands the outline once it has contents and never collapses a panel that is already
			// open. For example, a collapsed panel whose outline gains its first item becomes
			// expanded, because HasContents is now true.
			IsOutlineExpanded = IsOutlineExpanded ? IsOutlineExpanded : HasContents;
		}


		/// <summary>
		/// Refreshes the cached author list first, so that subscribers to the published event read
		/// current authors.
		/// </summary>
		private void OnDocumentInfoChanged(object sender, EventArgs e)
		{
			Authors.DocumentAuthors.Refresh();

			Messenger.GetEvent<MiraLor.PubSubEvents.DocumentInfoChangedEvent>().Publish(Authors);
		}


		private void OnPagesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				// Only Add and Remove change the page count. Replace, Move and Reset do not
				// refresh these properties here.
				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Remove:
					NotifyPropertyChanged(CurrentPagePropertyName);
					NotifyPropertyChanged(nameof(HasPages));
					NotifyPropertyChanged(nameof(HasInvalidPages));
					break;
			}
		}

		/// <summary>
		/// Checks the first page that arrives after a document is assigned, to decide whether to
		/// offer text recognition.
		/// </summary>
		private void OnFirstPagesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
			{
				Page page = null;
				// Only the first new item is examined. If it is null or not a Page, page stays
				// null and the banderol is removed.
				if (e.NewItems.Count > 0)
				{
					if (e.NewItems[0] != null)
					{
						page = e.NewItems[0] as Page;
					}
				}

				AddRecognizeTextBanderolIfNeeded(page);
				// Detaches itself, so later page additions do not re-run the scan check.
				Document.Pages.CollectionChanged -= OnFirstPagesChanged;
			}
		}

		/// <summary>
		/// Removes the banderol when OCR is unavailable, no page is given, or the document lacks
		/// modify permission. Otherwise it tests the page on a pool thread and resumes on the
		/// captured context to add or remove the banderol.
		/// </summary>
		private async void AddRecognizeTextBanderolIfNeeded(Page page)
		{
			if (!OCRVisibleHelper.OCRAvailable || page == null || !IsOcrEnabled())
			{
				PDFApplication.WindowViewModel.BanderolsViewModel.RemoveBanderol<RecognizeTextBanderolViewModel>();
				return;
			}

			bool isScan = await Task.Run(() =>
			{
				try
				{
					// The scan test is not cancellable here. Any exception counts as "not a scan",
					// so nothing escapes this async void method from this call.
					return PDF.Utils.IsSimpleScannedPage(page, CancellationToken.None);
				}
				catch
				{
					return false;
				}
			});

			if (isScan)
			{
				RecognizeTextBanderolViewModel banderolVM = new RecognizeTextBanderolViewModel();
				banderolVM.Command = PDFCommands.RecognizeText;
				PDFApplication.WindowViewModel.BanderolsViewModel.AddBanderol(banderolVM);
			}
			else
			{
				PDFApplication.WindowViewModel.BanderolsViewModel.RemoveBanderol<RecognizeTextBanderolViewModel>();
			}
		}

		/// <summary>
		/// Refreshes the current-page display only when the relabelled range contains the current
		/// page.
		/// </summary>
		private void OnPageLabelsChanged(object sender, PageRangeEventArgs e)
		{
			// Both bounds are inclusive. For FromPage 3, ToPage 5 and CurrentPage 5, the
			// notification is raised. For CurrentPage 6, it is not.
			if (e.FromPage <= CurrentPage && e.ToPage >= CurrentPage)
			{
				NotifyPropertyChanged(CurrentPagePropertyName);
			}
		}

		/// <summary>
		/// The value lives in the default settings of the Highlight annotation editor, not in this
		/// object. The literal is returned only when no default is stored.
		/// </summary>
		public Color HighlightColor
		{
			get
			{
				// When no stored default exists, falls back to the color parsed from "#FFEB3B".
				return AnnotationEditorViewModel.GetDefultPropery(
					AnnotationEditorType.Highlight, AnnotationEditorViewModel.ColorPropertyName,
					(Color)ColorConverter.ConvertFromString("#FFEB3B"));
			}
			set 
			{
				AnnotationEditorViewModel.SetDefaultProperty(AnnotationEditorType.Highlight,
					AnnotationEditorViewModel.ColorPropertyName, value);

				NotifyPropertyChanged(HighlightColorPropertyName);
			}
		}

		public int CurrentPage
		{
			get
			{
				return mCurrentPageNumber;
			}

			set
			{
				if (value == mCurrentPageNumber)
				{
					return;
				}

				mCurrentPageNumber = value;
				NotifyPropertyChanged(CurrentPagePropertyName);

				// Commands whose availability depends on the current page re-query CanExecute
				// after each change.
				CommandManager.InvalidateRequerySuggested();
			}
		}

		/// <summary>
		/// Forces a CurrentPage notification even when the value is unchanged, which the setter
		/// alone would skip.
		/// </summary>
		public void FireCurrentPageChangedEvent()
		{
			NotifyPropertyChanged(CurrentPagePropertyName);
		}

		/// <summary>
		/// The number of page columns in the view. It also affects IsCoverPageEnabled.
		/// </summary>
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
				// IsCoverPageEnabled is derived from Columns, so it is re-announced on each
				// change.
				NotifyPropertyChanged(nameof(IsCoverPageEnabled));
			}
		}

		public Page Preview
		{
			get { return page; }
			set => SetProperty(ref page, value);
		}

		public bool IsPreviewVisible
		{
			get { return isPreviewVisible; }
			set => SetProperty(ref isPreviewVisible, value);
		}

		/// <summary>
		/// Does nothing when the "Edit PDF" feature is locked. Otherwise it shows the insert-pages
		/// dialog and, if confirmed, imports the clipboard image at the chosen position relative to
		/// CurrentPage.
		/// </summary>
		public async Task InsertImageFromClipboard()
		{
			if (EldaNix.Current.FeatureIsLocked("Edit PDF"))
				return;
			InsertPictureViewModel viewModel = new InsertPictureViewModel(this, LocalizersRegistry.Localize("ImportedClipboardImageLabel"));
			InsertPagesDialog dialog = new InsertPagesDialog {DataContext = viewModel};
			if (dialog.ShowDialog().GetValueOrDefault())
			{
				try
				{
					var importer = new ImageImporter();
					var generateRotatedVariants = true;
					// Rotated variants are not generated when the image is inserted as the first
					// page or replaces the current page.
					if (viewModel.PagePosition == PagePositions.AsFirst || viewModel.PagePosition == PagePositions.ReplaceCurrent)
					{
						generateRotatedVariants = false;
					}
					
					await importer.Import(
						Clipboard.GetImage(), Document,
						CurrentPage, 
						viewModel.GetNewPagesPosition(), 
						generateRotatedVariants);
				}
				catch (Exception ex)
				{
					// Cancellation is silent. Every other failure goes to the application error
					// handler.
					if (!(ex is OperationCanceledException))
					{
						PDFApplication.HandleError(ex, true);
					}
				}
			}
		}

		/// <summary>
		/// The page scroll mode. Together with Columns it decides IsCoverPageEnabled.
		/// </summary>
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
				NotifyPropertyChanged(nameof(IsCoverPageEnabled));
			}
		}

		/// <summary>
		/// Replaced only by the Document setter, through CreateSignatureViewModel.
		/// </summary>
		public SignatureViewModel SignatureViewModel
		{
			get
			{
				return mSignatureViewModel;
			}

			private set
			{
				if (SignatureViewModel == value)
				{
					return;
				}

				mSignatureViewModel = value;
				NotifyPropertyChanged("SignatureViewModel");
			}
		}

		public bool HasPages
		{
			get
			{
				// False when there is no document or its page list is empty.
				return Document?.Pages?.Any() ?? false;
			}
		}

		public bool HasInvalidPages
		{
			get
			{
				// True when any page slot is null. It is also true when there is no document,
				// because the null result falls back to true.
				return Document?.Pages?.Any(p => p == null) ?? true;
			}
		}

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
					NotifyPropertyChanged(LastUsedDrawCommandIdPropertyName);
				}
			}
		}

		/// <summary>
		/// Overridable factory. It is called with null from the constructor and with each newly
		/// assigned document.
		/// </summary>
		protected virtual SignatureViewModel CreateSignatureViewModel(PagedDocument document)
		{
			return new SignatureViewModel(document);
		}

		/// <summary>
		/// Raises WillCloseDocument before awaiting the close of the underlying document. With no
		/// document, it does nothing.
		/// </summary>
		protected override async Task CloseAsyncCore()
		{
			if (Document != null)
			{
				WillCloseDocument?.Invoke(this, EventArgs.Empty);
				await Document.Document.CloseAsync();
			}
		}

		/// <summary>
		/// Setting Document to null unhooks all document handlers and removes the banderols. The
		/// flag is cleared before the delete, so a later Close does not try again. Delete errors
		/// are ignored.
		/// </summary>
		protected override void Close ()
		{
			Document = null;
			if (DeleteFileOnClose)
			{
				DeleteFileOnClose = false;
				try
				{
					File.Delete(LocalFilePath);
				}
				catch (Exception)
				{
				}
			}
		}

		string CacheFilePath
		{
			get
			{
				return TempDir + "//cached.pdf";
			}
		}

		/// <summary>
		/// Opens the cached copy in the temp directory instead of the given path when the copy
		/// exists.
		/// </summary>
		protected override Task RecoverAsync(string filepath, string tempDir)
		{
			if (File.Exists (CacheFilePath))
				filepath = CacheFilePath;
			return OpenAsync (filepath, tempDir);
		}

		/// <summary>
		/// Chooses one save in priority order: staged security settings, then staged signing or
		/// timestamp data, then flatten, then compression for unsigned documents, then a plain
		/// save. Each staged option is cleared once its save task is started, so it affects only
		/// this save.
		/// </summary>
		protected override Task<string> SaveAsAsync(string filepath, string fileType, string selectedSaveExtensionKey)
		{
			var fileinfo = new System.IO.FileInfo(filepath);

			OperationDescription = fileinfo.Name;
			OperationState = String.Format(LocalizersRegistry.Localize("SaveFileStatusText"), "");
			OperationProgress = 0;
			OperationProgressVisibility = Visibility.Visible;

			var progress = new Progress<float>(value =>
			{
				// Reports are scaled by 100 for display. A report of 0.25 shows as 25.
				OperationProgress = 100f * value;
			});

			Task task;

			if (mOutputSecuritySettings != null)
			{
				task = Document.SaveAsync(
					mOutputSecuritySettings, filepath, CancellationToken.None,
					progress);

				// Cleared right after the task starts. A later save does not re-encrypt unless
				// UpdateSecurityHandler is called again.
				mOutputSecuritySettings = null;
			}
			else if (mSigningData != null)
			{
				if (mSigningData is SigningData signingData)
				{
					task = Document.SignAsync(
						signingData.Cetificate, signingData.Certify,
						signingData.Info, signingData.Widget, filepath, progress);
				}
				else if (mSigningData is TimestampData timestampData)
				{
					task = Document.TimestampAsync(timestampData.Url, filepath, progress);
				}
				else
				{
					// Any other object in mSigningData stops the save here, before a task is
					// created.
					throw new InvalidOperationException("Unsupported mSigningData type:" + mSigningData?.ToString());
				}

				mSigningData = null;
			}
			else if (mShouldFlatten)
			{
				mShouldFlatten = false;
				task = Document.SaveAsync(filepath, false, true, CancellationToken.None, progress);
			}
			else if (ReduceFileSize && !Document.IsSigned)
			{
				task = Document.SaveAsync(filepath, CompressionOptions, false,
					CancellationToken.None, progress);
			}
			else
			{
				task = Document.SaveAsync(filepath, false, CancellationToken.None, progress);
			}

			// The continuation runs on the UI context captured at call time, so the progress
			// properties can be updated from it.
			return task.ContinueWith(t =>
			{
				OperationState = null;
				OperationDescription = null;
				OperationProgressVisibility = Visibility.Collapsed;
				IsModified = Document.IsModified; // async saving can take time.
				CommandManager.InvalidateRequerySuggested();
				// After any save attempt, successful or not, the file is no longer deleted on
				// close.
				DeleteFileOnClose = false;
				if (t.IsFaulted)
				{
					Exception ex = t.Exception;
					// Unwraps nested AggregateExceptions down to the innermost exception.
					while (ex is AggregateException)
					{
						ex = ex.InnerException;
					}
					var pdfError = ex as PDF.Error;
					// A PDF.Error with code -993 is turned into an IOException. The IOException
					// carries the localized message for that error, or null if no message key
					// exists, and the HResult 32.
					if (pdfError != null && pdfError.Code == -993)
					{
						var errorKey = PDFApplication.GetErrorMessageId(ex, true);
						var errorText = errorKey == null ? null : LocalizersRegistry.Localize(errorKey);
						throw new IOException(errorText, 32);
					}
						
					RethrowLocalizedError(t.Exception);
				}
				else
				{
					// Only a successful save removes the fill-and-sign banderol.
					PDFApplication.WindowViewModel?.BanderolsViewModel.RemoveFillAndSignBanderol();
				}
				
				// The saved file always gets the ".pdf" extension, whatever fileType was
				// requested.
				return ".pdf";
				
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Writes a copy with the same progress and error handling as SaveAsAsync. Staged security,
		/// signing, flatten and compression options are neither consulted nor cleared.
		/// </summary>
		protected override Task SaveCopyCoreAsync(string fileName, string fileType)
		{
			var fileinfo = new System.IO.FileInfo(fileName);

			OperationDescription = fileinfo.Name;
			OperationState = String.Format(LocalizersRegistry.Localize("SaveFileStatusText"), "");
			OperationProgress = 0;
			OperationProgressVisibility = Visibility.Visible;

			var progress = new Progress<float>(value =>
			{
				OperationProgress = 100f * value;
			});

			return Document.SaveCopyAsync (fileName, CancellationToken.None, progress).ContinueWith (t => 
			{
				OperationState = null;
				OperationDescription = null;
				OperationProgressVisibility = Visibility.Collapsed;
				IsModified = Document.IsModified;
				CommandManager.InvalidateRequerySuggested ();
				DeleteFileOnClose = false;
				if (t.IsFaulted) {
					Exception ex = t.Exception;
					while (ex is AggregateException)
					{
						ex = ex.InnerException;
					}
					var pdfError = ex as PDF.Error;
					if (pdfError != null && pdfError.Code == -993)
					{
						var errorKey = PDFApplication.GetErrorMessageId(ex, true);
						var errorText = errorKey == null ? null : LocalizersRegistry.Localize(errorKey);
						throw new IOException(errorText, 32);
					}

					RethrowLocalizedError(t.Exception);
				} else
				{
					PDFApplication.WindowViewModel?.BanderolsViewModel.RemoveFillAndSignBanderol();
				}

				return ".pdf";
			}, TaskScheduler.FromCurrentSynchronizationContext ());
		}

		/// <summary>
		/// Notifies on every assignment, with no equality check, so each progress report reaches
		/// the UI.
		/// </summary>
		public float OperationProgress
		{
			get
			{
				return mOperationProgress;
			}

			set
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

			set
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

			// Only code in the same assembly can set this description.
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

		public string MouseCoordinates
		{
			get
			{
				return mMouseCoordinates;
			}

			set
			{
				mMouseCoordinates = value;
				RaisePropertyChanged(nameof(MouseCoordinates));
			}
		}

		public Visibility OperationProgressVisibility
		{
			get
			{
				return mOperationProgressVisibility;
			}

			set
			{
				if (mOperationProgressVisibility == value)
				{
					return;
				}

				mOperationProgressVisibility = value;
				NotifyPropertyChanged(OperationProgressVisibilityPropertyName);
			}
		}

		/// <summary>
		/// Clears IsModified before opening. Open errors go through RethrowLocalizedError. The
		/// document is then checked for a password, for pages and for XFA content before it becomes
		/// Document, so a rejected document is never assigned.
		/// </summary>
		protected override async Task<string> OpenAsync(string path, string cachedir)
		{
			IsModified = false;
			PagedDocument document = null;
			try
			{
				document = await PagedDocument.OpenAsync(path, DocumentEnvironment.CreateEnvironment(
					PDFApplication.Environment, cachedir, false));
			}
			catch (Exception ex)
			{
				RethrowLocalizedError(ex);
			}

			if (document.Document.RequiresPassword)
			{
				// Keeps prompting until SetPassword accepts a password or the dialog is dismissed
				// without confirmation. A wrong password shows an error message box and prompts
				// again.
				while (true)
				{
					PasswordBetaDialog passwordWindow = new PasswordBetaDialog();
					passwordWindow.ShowDialog();
					if (passwordWindow.DialogResult == true)
					{
						if (document.SetPassword(passwordWindow.UserPassword))
							break;
						GaldeTix.Show(LocalizersRegistry.Localize("PasswordDialog_WrongPassword") + System.Environment.NewLine + CurrentFile.FileName,
							LocalizersRegistry.Localize("PasswordDialog_WrongPasswordTitle"),
							GaldeTixButton.Ok, GaldeTixImage.Error);
					}
					else
					{
						await document.Document.CloseAsync();
						// Closes the document and raises OperationCanceledException through an
						// already-cancelled token, so callers treat the abort as a cancellation.
						var cancelTokenSource = new CancellationTokenSource();
						cancelTokenSource.Cancel();
						cancelTokenSource.Token.ThrowIfCancellationRequested();
					}
				}
			}

			// A document with zero pages is closed and reported with the "DocumentHasNoPagesError"
			// resource message.
			if (document.Pages.Count == 0)
			{
				await document.Document.CloseAsync();
				throw new ErrorWithMessageException(PDFApplication.App.Resources,
					"DocumentHasNoPagesError");
			}
			if (document.Document.ContainsXFA)
			{
				// Documents containing XFA are only reported to telemetry with the file name.
				// Opening continues normally.
				MsTelemetry.Instance.SendEvent("XFADocOpen", new Dictionary<string, object>()
					{
						{ "FileName", CurrentFile.FileName}
					});
			}
			// Assigning Document hooks events, validates signatures if configured, and updates the
			// banderols.
			Document = document;

			// The outline panel starts expanded only when the outline has children. The layers
			// panel starts expanded only when optional content exists.
			IsOutlineExpanded = document.Outline.ChildCount > 0;
			IslayersViewExpanded = document.OptionalContent != null;

			return ".pdf";
		}

		/// <summary>
		/// Creating a new blank PDF is not supported by this view model.
		/// </summary>
		protected override Task New (string tempFolder)
		{
			throw new NotSupportedException ();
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

		/// <summary>
		/// Passes whether a document is loaded, so the application can pick the matching localized
		/// message.
		/// </summary>
		private void RethrowLocalizedError(Exception e)
		{
			PDFApplication.RethrowLocalizedError(e, Document != null);
		}

		public string HighlightedText
		{
			get { return mHighlightedText; }

			set
			{
				mHighlightedText = value;
				NotifyPropertyChanged(HighlightedTextPropertyName);
			}
		}

		public Annotation SelectedAnnotation
		{
			get => selectedAnnotation;
			set => SetProperty(ref selectedAnnotation, value);
		}

		/// <summary>
		/// Every assignment, even one that leaves the mode unchanged, turns snapshot mode off
		/// first.
		/// </summary>
		public DocumentViewInteractionMode InteractionMode
		{
			get { return mTouchMode; }

			set
			{
				IsSnapshotModeActivated = false;

				if (mTouchMode == value)
				{
					return;
				}

				// IsCommentsViewExpanded reads false in EditContent mode. Its notification is
				// raised only if the visible value actually changes.
				bool wasExpanded = IsCommentsViewExpanded;

				mTouchMode = value;
				NotifyPropertyChanged(nameof(InteractionMode));

				if (wasExpanded != IsCommentsViewExpanded)
				{
					NotifyPropertyChanged(nameof(IsCommentsViewExpanded));
				}
			}
		}

		public DocumentViewInteractionMode PreferredInteractionMode { get; set; }

		/// <summary>
		/// Exports the given page ranges to XPS. It creates a cancellation source, which makes
		/// CancelCommand executable, and flushes pending document changes first. It passes the
		/// hidden optional-content groups to the encoder.
		/// </summary>
		public Task ExportToXpsAsync(XpsEncoder encoder, List<PageRange> pageRanges, string path)
		{
			var fileinfo = new System.IO.FileInfo(path);

			OperationDescription = fileinfo.Name;
			OperationState = LocalizersRegistry.Localize("ExportFileStatusText");
			OperationProgress = 0;
			OperationProgressVisibility = Visibility.Visible;

			CancelationTokenSource = new CancellationTokenSource();

			var progress = new Progress<double>(value =>
			{
				// The encoder reports double values, which are scaled by 100 like the save
				// progress.
				OperationProgress = 100f * (float)value;
			});

			Document.Document.RequestSaveChanges();
			ISet<ObjectId> hiddenOCGs = Document.OptionalContent?.GetHiddenGroups();
			var task = encoder.CreateXpsDocumentAsync(Document, pageRanges, hiddenOCGs, path, progress, CancelationTokenSource.Token);

			// The cleanup continuation runs on the UI context regardless of outcome and clears the
			// cancellation source. The original task is returned, so its fault or cancellation
			// reaches the caller.
			task.ContinueWith (t => 
			{
				OperationDescription = null;
				OperationState = null;
				OperationProgressVisibility = Visibility.Collapsed;
				CancelationTokenSource = null;
			}, TaskScheduler.FromCurrentSynchronizationContext ());

			return task;
		}

		#region Base compliance

		/// <summary>
		/// Document info is editable when the effective permissions include GeneralModify.
		/// </summary>
		public override bool CanEditDocumentInfo => (Document?.EffectivePermissions & Permissions.GeneralModify) != 0;

		public override bool IsLockSupported => false;

		#endregion;

		/// <summary>
		/// Created lazily, once. Its CanExecute follows CommandIsCancelable.
		/// </summary>
		public ICommand CancelCommand
		{
			get
			{
				if (mCancelCommand == null)
				{
					mCancelCommand = new DelegateCommand(OnCancelOperation,
						obj => CommandIsCancelable);
				}

				return mCancelCommand;
			}
		}

		private CancellationTokenSource CancelationTokenSource
		{
			get
			{
				return mCancellationTokenSource;
			}

			set
			{
				if (mCancellationTokenSource != value)
				{
					mCancellationTokenSource = value;
					NotifyPropertyChanged(nameof(CommandIsCancelable));
				}
			}
		}

		/// <summary>
		/// True only while an XPS export holds a cancellation source.
		/// </summary>
		public bool CommandIsCancelable => CancelationTokenSource != null;

		void OnCancelOperation(object obj)
		{
			// Cancels the token that was handed to the running XPS encoder.
			mCancellationTokenSource.Cancel();
		}

		/// <summary>
		/// Every assignment raises a notification, even when the value is unchanged.
		/// </summary>
		public bool HasCoverPage
		{
			get
			{
				return mHasCoverPage;
			}

			set
			{
				mHasCoverPage = value;
				NotifyPropertyChanged(HasCoverPagePropertyName);
			}
		}

		/// <summary>
		/// False when there is no document, because the lifted comparison with null yields false.
		/// </summary>
		public bool HasContents => Document?.Outline.ChildCount > 0;

		public bool IsOutlineExpanded
		{
			get
			{
				return mIsOutlineExpanded;
			}

			set
			{
				mIsOutlineExpanded = value;
				NotifyPropertyChanged(IsOutlineExpandedPropertyName);
			}
		}

		/// <summary>
		/// The expanded state is stored in user settings and shared across documents. It reads
		/// false while no document is loaded.
		/// </summary>
		public bool IsThumbnailsViewExpanded
		{
			get
			{
				if (Document == null)
				{
					return false;
				}
				return SettingsHelper.IsThumbnailsViewExpanded;
			}
			set
			{
				SettingsHelper.IsThumbnailsViewExpanded = value;
				NotifyPropertyChanged(IsThumbnailsViewExpandedPropertyName);
			}
		}

		/// <summary>
		/// Stored in user settings. It reads false with no document or in EditContent mode,
		/// whatever the setting holds.
		/// </summary>
		public bool IsCommentsViewExpanded
		{
			get
			{
				if (Document == null || InteractionMode == DocumentViewInteractionMode.EditContent)
				{
					return false;
				}

				return SettingsHelper.IsCommentsViewExpanded;
			}
			set
			{
				SettingsHelper.IsCommentsViewExpanded = value;
				NotifyPropertyChanged(IsCommentsViewExpandedPropertyName);
			}
		}

		/// <summary>
		/// Turning compression on may show the locked-feature dialog for "Compress". If that dialog
		/// is shown and the user does not continue, the value is left unchanged. Turning it off is
		/// always accepted. No change notification is raised.
		/// </summary>
		public bool ReduceFileSize
		{
			get => reduceFileSize;
			set
			{
				if (value)
				{
					LockedFeatureDialogResult result = EldaNix.Current.LockedFeaturesDialogService
						.ShowLockedFeatureDialogIfNeeded("Compress",
						                                  null, TriggeredBySource.AutoRepeat);
					if (result.IsDisplayed && !result.Continue)
						return;
				}
				reduceFileSize = value;
			}
		}
		
		public IEnumerable<PageRange> SelectedRanges
		{
			get => selectedRanges;
			set => SetProperty(ref selectedRanges, value);
		}	

		public CompressionOptions CompressionOptions { get; set; }

		/// <summary>
		/// Requires a loaded, unsigned document that is not new and whose effective permissions
		/// include GeneralModify. When Document is null, the first test is false, so the
		/// permissions are never read.
		/// </summary>
		public bool SupportReduceFileSize => Document?.IsSigned == false && 
			!IsNew &&
			(Document.EffectivePermissions & Permissions.GeneralModify) != 0;

		/// <summary>
		/// Requires at least one page. One column needs scroll mode Enabled, and several columns
		/// need any other mode. For example, 1 column with Enabled gives true, 1 with Disabled
		/// gives false, 2 with Disabled gives true, and 2 with Enabled gives false.
		/// </summary>
		public bool IsCoverPageEnabled
		{
			get
			{
				return Document?.Pages.Count > 0 &&
					!(Columns == 1 && PageScrollMode != PageScrollMode.Enabled) &&
					!(Columns != 1 && PageScrollMode == PageScrollMode.Enabled);
			}
		}

		/// <summary>
		/// Any assignment to InteractionMode resets this to false.
		/// </summary>
		public bool IsSnapshotModeActivated
		{
			get => mIsInSnapshotMode;
			set
			{
				if (IsSnapshotModeActivated == value)
				{
					return;
				}

				mIsInSnapshotMode = value;

				NotifyPropertyChanged(nameof(IsSnapshotModeActivated));
			}
		}

		public bool IsHighlightModeActivated
		{
			get => isHighlightModeActivated;
			set
			{
				// Turning highlight mode on clears the selected annotation first.
				if (value)
				{
					SelectedAnnotation = Annotation.None;
				}

				SetProperty(ref isHighlightModeActivated, value);
			}
		}

		public bool IsDigitalSignaturesViewExpanded
		{
			get
			{
				return mIsDigitalSignaturesViewExpanded;
			}
			// Each real change re-runs the restrictions banderol check before the notification is
			// raised.
			set
			{
				if (mIsDigitalSignaturesViewExpanded == value)
				{
					return;
				}

				mIsDigitalSignaturesViewExpanded = value;
				AddRestrictinsInfoBanderolIfNeeded();
				NotifyPropertyChanged(IsDigitalSignaturesViewExpandedPropertyName);
			}
		}


		/// <summary>
		/// The getter has side effects. It lazily builds the side-bar model while the panel is
		/// expanded, and disposes and drops it while collapsed, so bindings must re-read it after
		/// each relevant notification.
		/// </summary>
		public virtual Attachments.AttachmentsSideBarViewModel AttachmentsSideBarVM
		{
			get
			{
				if (IsAttachmentsViewExpanded)
				{
					if (attachmentsSideBarViewModel == null)
						attachmentsSideBarViewModel = new Attachments.AttachmentsSideBarViewModel(Document);
				}
				else
				{
					attachmentsSideBarViewModel?.Dispose();
					attachmentsSideBarViewModel = null;
				}

				return attachmentsSideBarViewModel;
			}
		}

		public bool IsAttachmentsViewExpanded
		{
			// Reads false while no document is loaded, even if the stored flag is true.
			get { return isAttachmentsViewExpanded && Document != null; }
			set 
			{
				SetProperty(ref isAttachmentsViewExpanded, value);
				// Re-reading AttachmentsSideBarVM creates or disposes the side-bar model to match
				// the new state.
				RaisePropertyChanged(nameof(AttachmentsSideBarVM));
			}
		}

		/// <summary>The layers side bar's items: the top items of the document's optional content.</summary>
		public List<OptionalItemViewModel> OptionalItems => Document?.OptionalContent?.Items.Select(item => new OptionalItemViewModel(Document.OptionalContent, item, true)).ToList();

		/// <summary>
		/// Set by OpenAsync from whether the document has optional content.
		/// </summary>
		public bool IslayersViewExpanded
		{
			get { return islayersViewExpanded; }
			set { SetProperty(ref islayersViewExpanded, value); }
		}

		/// <summary>
		/// Inserting an annotation and highlight mode exclude each other. Stopping insertion clears
		/// the selected annotation, and starting insertion turns highlight mode off.
		/// </summary>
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

				if (!value)
				{
					SelectedAnnotation = Annotation.None;
				}
				else
				{ 
					IsHighlightModeActivated = false;
				}
				mInsertingAnnotation = value;
				NotifyPropertyChanged(IsInsertingAnnotationPropertyName);
			}
		}

		public bool HasActiveAnnotationView
		{
			get => hasActiveAnnotationView;
			set => SetProperty(ref hasActiveAnnotationView, value);
		}

		public override Microsoft.Win32.SaveFileDialog SaveFileDialog()
		{
			// Returns the custom dialog that hosts the reduce-file-size control, with 124 and 52
			// passed to it unchanged.
			if(ShouldShowReduceFileSizeCheckbox)
				return new CustomSaveFileDialog(new ReduceFileSizeControlHost(), 124, 52).Dialog;
			return base.SaveFileDialog();
		}

		#region Document Protection

		/// <summary>
		/// Both protection overrides throw. PDF encryption is applied through UpdateSecurityHandler
		/// and the next SaveAsAsync instead.
		/// </summary>
		public override bool RemoveProtection (string password)
		{
			throw new InvalidOperationException ();
		}

		public override void ProtectDocument (string password)
		{
			throw new InvalidOperationException ();
		}

		/// <summary>
		/// Stages encryption settings for the next SaveAsAsync. They take priority over staged
		/// signing data and are cleared once that save starts.
		/// </summary>
		public void UpdateSecurityHandler(string userPassword, string ownerPassword,
			int permissions, bool encryptMetadata, CryptMethod encryptionMethod)
		{
			mOutputSecuritySettings = new SecuritySettings(userPassword, ownerPassword,
				permissions, encryptMetadata, encryptionMethod); 
		}

		/// <summary>
		/// Drops staged encryption settings without saving.
		/// </summary>
		public void ResetSecurityHandler()
		{
			mOutputSecuritySettings = null;
		}

		#endregion
		
		/// <summary>
		/// Replaces any staged timestamp data. Only one signing operation can be pending at a time.
		/// </summary>
		public void SetSigningParams(X509Certificate2 certificate, bool certify, SigningInfo info,
			SignatureWidget widget)
		{
			mSigningData = new SigningData(certificate, certify, info, widget);
		}

		/// <summary>
		/// Stages a timestamp without credentials. It replaces any staged certificate signing.
		/// </summary>
		public void SetSigningParams(Uri timestampServerUrl)
		{
			mSigningData = new TimestampData(timestampServerUrl, null, null);
		}

		/// <summary>
		/// Stages or cancels a flattening save. It applies only if no security or signing data is
		/// staged.
		/// </summary>
		public void SetFlatten(bool shouldFlatten)
		{
			mShouldFlatten = shouldFlatten;
		}

		public void ResetSigningParams()
		{
			mSigningData = null;
		}

		#region Document Properties

		/// <summary>
		/// Fills the file-info panel in a fixed order. It adds title, subject and keywords, then
		/// creator, producer and both dates. It then adds version, file size, page count and
		/// current page size, then a restrictions header with eight permission rows. It does
		/// nothing with no document.
		/// </summary>
		public override void LoadDocumentProperties(BindingList<FileMenuInfoPropertyViewModel> properties)
		{
			if (Document == null)
			{
				return;
			}

			FileMenuInfoPropertyViewModel modProp = CreateEditableOrNoneditableProperty("miFileMenuInfoTitle", Document?.DocumentInfo.GetTitle());
			if (modProp != null)
				properties.Add(modProp);

			modProp = CreateEditableOrNoneditableProperty("miFileMenuInfoSubject", Document?.DocumentInfo.GetSubject());
			if (modProp != null)
				properties.Add(modProp);

			var keywords = Document?.DocumentInfo.Keywords;
			string keyStr = null;
			if (keywords != null)
			{
				// The keyword list is joined into a single string by the document info serializer
				// before display.
				keyStr = PDF.DocumentInfo.SerializePhrases(keywords);
			}
			modProp = CreateEditableOrNoneditableProperty("FileMenuInfoKeywords", keyStr);
			if (modProp != null)
				properties.Add(modProp);

			string app = Document?.DocumentInfo.Creator;
			if (!string.IsNullOrWhiteSpace(app))
			{
				properties.Add(new FileMenuInfoPropertyViewModel
				{
					PropertyName = LocalizersRegistry.Localize("miFileMenuInfoApplication"),
					PropertyValue = app
				});
			}

			string producer = Document?.DocumentInfo.Producer;
			if (!string.IsNullOrWhiteSpace(producer))
			{
				properties.Add(new FileMenuInfoPropertyViewModel
				{
					PropertyName = LocalizersRegistry.Localize("miFileMenuInfoProducer"),
					PropertyValue = producer
				});
			}

			string creationDate = Document?.DocumentInfo.CreationDate;
			if (!string.IsNullOrWhiteSpace(creationDate))
			{
				try
				{
					// If parsing throws, the raw date string from the document is shown instead.
					var creationDateTime = PDF.DocumentInfo.TryParseDate(creationDate);
					creationDate = creationDateTime.ToLocalTime().ToString();
				}
				catch
				{
				}

				properties.Add(new FileMenuInfoPropertyViewModel
				{
					PropertyName = LocalizersRegistry.Localize("miFileMenuInfoCreated"),
					PropertyValue = creationDate
				});
			}

			string modDate = Document?.DocumentInfo.ModificationDate;
			if (!string.IsNullOrWhiteSpace(modDate))
			{
				try
				{
					var modDateTime = PDF.DocumentInfo.TryParseDate(modDate);
					modDate = modDateTime.ToLocalTime().ToString();
				}
				catch
				{
				}

				properties.Add(new FileMenuInfoPropertyViewModel
				{
					PropertyName = LocalizersRegistry.Localize("miFileMenuInfoLastModified"),
					PropertyValue = modDate
				});
			}

			properties.Add(new FileMenuInfoPropertyViewModel
			{
				PropertyName = LocalizersRegistry.Localize("miFileMenuInfoPDFVersion"),
				PropertyValue = Document.Version
			});

			// The size comes from the local file on disk. Any error reading it omits the row.
			if (!string.IsNullOrWhiteSpace (LocalFilePath))
			{
				try
				{
					FileInfo fileInfo = new FileInfo(LocalFilePath);
					properties.Add(new FileMenuInfoPropertyViewModel
					{
						PropertyName = LocalizersRegistry.Localize("miFileMenuInfoSize"),
						PropertyValue = fileInfo.Length.ToKBytesString(2)
					});
				}
				catch (Exception)
				{
					
				}
			}

			properties.Add(new FileMenuInfoPropertyViewModel
			{
				PropertyName = LocalizersRegistry.Localize("miFileMenuInfoPages"),
				PropertyValue = Document.Pages.Count.ToString()
			});
			
			// CurrentPage is used as a zero-based index here, and the row is skipped when it is
			// out of range.
			if (Document.Pages != null && CurrentPage < Document.Pages.Count)
			{
				var converter = new UnitConverter() { ValueType = UnitType.Inch };
				Page currentPage = Document.Pages[CurrentPage];
				if (currentPage != null)
				{
					// Page units are divided by 72 to get inches, after scaling by UserUnit. For
					// example, a width of 612 with UserUnit 1 gives 8.5 inches.
					var width = converter.Convert((currentPage.ContentWidth * currentPage.UserUnit) / 72.0, typeof(string), null, null);
					var height = converter.Convert((currentPage.ContentHeight * currentPage.UserUnit) / 72.0, typeof(string), null, null);

					properties.Add(new FileMenuInfoPropertyViewModel()
					{
						PropertyName = LocalizersRegistry.Localize("miFileMenuInfoPageSize"),
						PropertyValue = $"{width} x {height}"
					});
				}
			}

			properties.Add(new FileMenuInfoHeaderItem
			{
				PropertyHeader = LocalizersRegistry.Localize("FileMenuInfoDocumentRestrictionsSummary")
			});

			// Printing counts as allowed when either the low-quality or the high-quality print bit
			// is set, because the check is not inclusive.
			properties.Add(new FileMenuInfoPropertyViewModel()
			{
				PropertyName = LocalizersRegistry.Localize("DocumentRestrictionPrinting"),
				PropertyValue = GetDocumentPermissionStateText(Permissions.PrintLowQuality | Permissions.PrintHighQuality)
			});
			properties.Add(new FileMenuInfoPropertyViewModel()
			{
				PropertyName = LocalizersRegistry.Localize("DocumentRestrictionDocumentAssembly"),
				PropertyValue = GetDocumentPermissionStateText(Permissions.Assemble)
			});
			properties.Add(new FileMenuInfoPropertyViewModel()
			{
				PropertyName = LocalizersRegistry.Localize("DocumentRestrictionContentCopying"),
				PropertyValue = GetDocumentPermissionStateText(Permissions.Extract)
			});
			properties.Add(new FileMenuInfoPropertyViewModel()
			{
				PropertyName = LocalizersRegistry.Localize("DocumentRestrictionContentCopyingForAccessibility"),
				PropertyValue = GetDocumentPermissionStateText(Permissions.ExtractForDisability)
			});
			properties.Add(new FileMenuInfoPropertyViewModel()
			{
				PropertyName = LocalizersRegistry.Localize("DocumentRestrictionPageExtraction"),
				PropertyValue = GetDocumentPermissionStateText(Permissions.ExtractPages)
			});
			properties.Add(new FileMenuInfoPropertyViewModel()
			{
				PropertyName = LocalizersRegistry.Localize("DocumentRestrictionCommenting"),
				PropertyValue = GetDocumentPermissionStateText(Permissions.AnnotationsModify)
			});
			properties.Add(new FileMenuInfoPropertyViewModel()
			{
				PropertyName = LocalizersRegistry.Localize("DocumentRestrictionFillInForms"),
				PropertyValue = GetDocumentPermissionStateText(Permissions.FormFillIn)
			});
			properties.Add(new FileMenuInfoPropertyViewModel()
			{
				PropertyName = LocalizersRegistry.Localize("DocumentRestrictionSigning"),
				PropertyValue = GetDocumentPermissionStateText(Permissions.SignatureSign)
			});
		}

		/// <summary>
		/// When info is editable, returns an editable property even for an empty value. Otherwise
		/// it returns a read-only property only for a non-blank value, and null if none applies.
		/// The resource key is also the key that StoreDocumentProperty expects.
		/// </summary>
		public FileMenuInfoPropertyViewModel CreateEditableOrNoneditableProperty(string propertyName, string propertyValue)
		{
			FileMenuInfoPropertyViewModel modProp = null;
			if (CanEditDocumentInfo)
			{
				modProp = new PdfEditableInfoPropertyViewModel(
					LocalizersRegistry.Localize(propertyName),
					propertyValue, propertyName, this);
			}
			else if (!string.IsNullOrWhiteSpace(propertyValue))
			{
				modProp = new FileMenuInfoPropertyViewModel
				{
					PropertyName = LocalizersRegistry.Localize(propertyName),
					PropertyValue = propertyValue
				};
			}

			return modProp;
		}

		/// <summary>
		/// Writes an edited info value back to the document by resource key. With no document, it
		/// does nothing. An unknown key throws ArgumentException.
		/// </summary>
		public void StoreDocumentProperty (string property, string value)
		{
			if (Document != null) {
				switch (property) {
				case "miFileMenuInfoTitle":
					Document.SetTitle (value);
					break;

				case "miFileMenuInfoSubject":
					Document.SetSubject (value);
					break;

				case "FileMenuInfoKeywords":
					Document.SetKeywords(value);
					break;
				case "AuthorLabel":
					// Authors are split on ';'. "Ann;Bob" becomes two authors, which are written
					// through the DocumentAuthors setter.
					DocumentAuthors = value.Split(';').ToList();
					break;
				default:
					throw new ArgumentException($"Property is not supperted: \"{property}\"");
				}
			}
		}

		/// <summary>
		/// Reads the document's own Permissions, not EffectivePermissions. By default any one of
		/// the given bits allows the operation. With inclusive set, all of the bits must be
		/// present.
		/// </summary>
		private String GetDocumentPermissionStateText(Permissions permissions, bool inclusive = false)
		{
			bool state = false;
			if (inclusive) {
				state = (Document.Permissions & permissions) == permissions;
			} else {
				state = (Document.Permissions & permissions) != 0;
			}

			return state ? LocalizersRegistry.Localize("DocumentOperationAllowed") : LocalizersRegistry.Localize("DocumentOperationNotAllowed");
		}

		/// <summary>
		/// The getter returns a new list copied from the document info, and an empty list when
		/// there is no document or no authors.
		/// </summary>
		public override List<string> DocumentAuthors {
			get {
				List<string> result = new List<string>();
				if (Document?.DocumentInfo?.Authors is { } authors)
				{
					foreach (string author in authors)
					{
						result.Add(author);
					}
				}
				return result;
			}
			set {
				Document.SetAuthors(value);
			}
		}
		#endregion

		#region PDF stuff
		/// <summary>
		/// Also forces ShouldSaveAs, and is cleared by every save continuation.
		/// </summary>
		public bool DeleteFileOnClose { get; set; }

		public string LastRadioButtonName
		{
			get => lastRadioButtonName;
			set => lastRadioButtonName = value;
		}

		public bool HasAnnotationsForEmbedding { get; set; }

		/// <summary>
		/// Saves a revision with the given size to path, showing only the progress bar. A fault is
		/// rethrown wrapped in a new AggregateException from the UI-context continuation.
		/// </summary>
		public Task SaveRevision (int size, string path)
		{
			OperationProgress = 0;
			OperationProgressVisibility = Visibility.Visible;

			var progress = new Progress<float>(value =>
			{
				OperationProgress = 100f * value;
			});

			return Document.SaveRevisionAsync(path, size, CancellationToken.None, progress).ContinueWith(t =>
			{
				OperationProgressVisibility = Visibility.Collapsed;
				if (t.IsFaulted)
				{
					throw new AggregateException(t.Exception);
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}
		#endregion

		/// <summary>
		/// Disposes the previous gallery result, then opens the online gallery for JPEG, PNG and
		/// BMP images in single-selection mode, since the negated flag is false. Returns the first
		/// result.
		/// </summary>
		public ImageResult InsertOnlinePicture()
		{
			var supportedFormats = new [] { "image/jpg", "image/jpeg", "image/png", "image/bmp" };
			const bool selectMultipleSupported = true;
			images?.Dispose();
			images = OnlineGallery.ShowGallery(
				supportedFormats, ServiceLocator.Current.GetInstance<MiraLor.FileSystemIO.IFileSystem>(), !selectMultipleSupported, null);	
			return images.FirstOrDefault();
		}
		
		/// <summary>
		/// Save As is forced when the base class requires it, when signing data is staged, when the
		/// file is to be deleted on close, or when the form cannot be saved writable.
		/// </summary>
		public override bool ShouldSaveAs()
		{
			return base.ShouldSaveAs() || 
			       mSigningData != null ||
				   DeleteFileOnClose ||
			       (Document != null && !Document.Document.CanSaveWritableForm);
		}

		/// <summary>
		/// PDF has no template format, so a template opens like an ordinary file.
		/// </summary>
		protected override Task<string> OpenTemplateAsync(string filePath, string tempDir)
		{
			// no template open for pdf
			return OpenAsync(filePath, tempDir);
		}

		public void ResetForm (ActionResetForm action)
		{
			Document?.ResetForm(action);
		}

		/// <summary>
		/// Shows the OCR options dialog for the document's page count. A non-null result is passed
		/// to the private overload.
		/// </summary>
		public void RecognizeText(string triggeredBy)
		{
			PdfDialogService dialogService = new PdfDialogService();
			dialogService.ShowOCROptionsDialog(
				new OCROptionsDialogParameters(Document.Pages.Count, triggeredBy),
				x => { if (x != null) RecognizeText(x);});
		}

		/// <summary>
		/// Builds a custom range from only the first and last given indexes, so {2, 5, 7} becomes
		/// the range 2 to 7. A null or empty sequence selects all pages, with -1 bounds.
		/// </summary>
		public void RecognizeText(IEnumerable<string> ocrLanguages, IEnumerable<int> pageIndexes)
		{
			OCROptionsResult ocrOptions;
			if(pageIndexes != null && pageIndexes.Any())
				ocrOptions = new OCROptionsResult(Ranges.Custom, pageIndexes.First(), pageIndexes.Last(), ocrLanguages);
			else
				ocrOptions = new OCROptionsResult(Ranges.All, -1, -1, ocrLanguages);

			RecognizeText(ocrOptions);
		}

		/// <summary>
		/// Ignores results that are not OCROptionsResult. It collects the selected languages whose
		/// data is missing and offers to download them. It then shows the progress dialog and
		/// removes the recognize-text banderol when that dialog returns a result.
		/// </summary>
		private void RecognizeText(IDialogResult x)
		{
			OCROptionsResult ocrOptions = x as OCROptionsResult;
			if (ocrOptions != null)
			{
				List<string> missingLanguages = new List<string>();
				TesseractDataLoader ocr = new TesseractDataLoader();
				try
				{
					// A failure while checking language data is reported and stops the operation.
					missingLanguages.AddRange(ocrOptions.SelectedLanguages.Where(l => !ocr.HasLanguage(l)));
				}
				catch (Exception e)
				{
					PDFApplication.HandleError(e, true);
					return;
				}
				PdfDialogService pdfDialogService = new PdfDialogService();
				if (missingLanguages.Any())
				{
					bool? downloadOCRResult = pdfDialogService.ShowDownloadOCRComponentDialog();
					string action;
					// The dialog's true, false and null results are tracked as "download",
					// "cancel" and "close". Only "download" proceeds.
					if (downloadOCRResult == true)
						action = "download";
					else if (downloadOCRResult == false)
						action = "cancel";
					else
						action = "close";

					ga4Analytics.TrackMakeSearchableOcrComponentLaunch(action);

					if (downloadOCRResult != true)
						return;
				}

				var progressParams = new OCRPerformDialogParameters(ocrOptions, Document.Pages.Count, missingLanguages);
				pdfDialogService.ShowOCRProgressDialog(progressParams,
					(y) =>
					{
						if (y != null)
						{
							PDFApplication.WindowViewModel.BanderolsViewModel.RemoveBanderol<RecognizeTextBanderolViewModel>();
						}
					});
			}
		}

		/// <summary>
		/// Tells the document the save succeeded, then takes IsModified from the document and
		/// re-queries commands.
		/// </summary>
		protected override void SaveSucceeded ()
		{
			Document.Document.OnSaveSuccess ();
			IsModified = Document.IsModified;
			CommandManager.InvalidateRequerySuggested ();
		}

		protected override void SaveFailed ()
		{
			Document.Document.OnSaveFailure ();
		}

		/// <summary>
		/// Ends any annotation insertion first. If annotations are pending embedding and the
		/// warning is not suppressed, the flatten warning must return Save. Any other result throws
		/// OperationCanceledException. After saving, it syncs IsModified and clears the
		/// pending-embedding flag.
		/// </summary>
		public override async Task SaveInSameLocalFile (IFileSyncer fileSyncer, bool reloadCollaboration, CancellationToken cancellationToken,
			IProgress<string> statusProgress = null)
		{
			PDFCommands.StopInsertingAnnotation.Execute(null, PDFApplication.MainWindow);

			if (HasAnnotationsForEmbedding && !SettingsHelper.DontShowFlattenWarning)
			{
				PdfDialogService pdfDialogService = new PdfDialogService();
				IDialogResult result = pdfDialogService.ShowFlattenWarningDialog();
				if (result is FlattenWarningDialogResult flattenWarningDialogResult)
				{
					if (flattenWarningDialogResult.SaveAction == SaveAction.Save)
					{
						await base.SaveInSameLocalFile(fileSyncer,reloadCollaboration, cancellationToken, statusProgress);
						IsModified = Document != null && Document.IsModified;
						HasAnnotationsForEmbedding = false;

					}
					else
					{
						//Cancel
						throw new OperationCanceledException();
					}
				}
				else
					throw new OperationCanceledException();
			}
			else
			{
				await base.SaveInSameLocalFile(fileSyncer,reloadCollaboration, cancellationToken, statusProgress);
				IsModified = Document != null && Document.IsModified;
				HasAnnotationsForEmbedding = false;
			}
		}

		/// <summary>
		/// Follows the same flatten-warning and cancellation rules as SaveInSameLocalFile, and
		/// returns the base class's result after syncing IsModified and clearing the
		/// pending-embedding flag.
		/// </summary>
		public override async Task<FileResult> SaveInSameDriveFile (IFileSyncer fileSyncer, string saveAsType, string saveExtensionKey,
			CancellationToken cancellationToken)
		{
			PDFCommands.StopInsertingAnnotation.Execute(null, PDFApplication.MainWindow);

			if (HasAnnotationsForEmbedding && !SettingsHelper.DontShowFlattenWarning)
			{
				PdfDialogService pdfDialogService = new PdfDialogService();
				IDialogResult result = pdfDialogService.ShowFlattenWarningDialog();
				if (result is FlattenWarningDialogResult flattenWarningDialogResult)
				{
					if (flattenWarningDialogResult.SaveAction == SaveAction.Save)
					{
						var savedResult = await base.SaveInSameDriveFile(fileSyncer, saveAsType, saveExtensionKey, cancellationToken);
						IsModified = Document != null && Document.IsModified;
						HasAnnotationsForEmbedding = false;
						return savedResult;
					}
					else
					{
						//Cancel
						throw new OperationCanceledException();
					}
				}
				else
					throw new OperationCanceledException();
			}
			else
			{
				var savedResult = await base.SaveInSameDriveFile(fileSyncer, saveAsType, saveExtensionKey, cancellationToken);
				IsModified = Document != null && Document.IsModified;
				HasAnnotationsForEmbedding = false;
				return savedResult;
			}
		}
	}
}
