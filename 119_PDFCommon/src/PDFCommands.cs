namespace PDFCommon
{
    using System.Windows.Input;
    using MiraLor.ResourceManagement;

    /// <summary>
    /// The PDF programs' command identifiers, in the form that 104's CodeGenerator gives the application
    /// "PDFCommon" (the class PDFCommands in the namespace PDFCommon): each command is created on first use by
    /// OfficeCommandsBase.EnsureCommand and found by its property name. Only the commands that the PDF windows,
    /// ribbons, views and view models bind or execute are here; the ones OfficeCommandsBase holds (BringForward,
    /// BringToFront, SendBackward, SendToBack, HomeScreen) are reached through it.
    /// </summary>
    public partial class PDFCommands : OfficeCommandsBase
    {
        public static RoutedCommand ActivateSnapshotMode { get { return EnsureCommand(); } }
        public static RoutedCommand AddCheckboxFormField { get { return EnsureCommand(); } }
        public static RoutedCommand AddFormDropdown { get { return EnsureCommand(); } }
        public static RoutedCommand AddFormListbox { get { return EnsureCommand(); } }
        public static RoutedCommand AddFormPushButton { get { return EnsureCommand(); } }
        public static RoutedCommand AddFormSignature { get { return EnsureCommand(); } }
        public static RoutedCommand AddHyperlink { get { return EnsureCommand(); } }
        public static RoutedCommand AddLinkOnSelectedText { get { return EnsureCommand(); } }
        public static RoutedCommand AddRadioButtonFormField { get { return EnsureCommand(); } }
        public static RoutedCommand AddTextFormField { get { return EnsureCommand(); } }
        public static RoutedCommand AttachFile { get { return EnsureCommand(); } }
        public static RoutedCommand BringObjectForward { get { return EnsureCommand(); } }
        public static RoutedCommand BringObjectToFront { get { return EnsureCommand(); } }
        public static RoutedCommand ClearSignature { get { return EnsureCommand(); } }
        public static RoutedCommand ClosePagePreview { get { return EnsureCommand(); } }
        public static RoutedCommand Combine { get { return EnsureCommand(); } }
        public static RoutedCommand Compress { get { return EnsureCommand(); } }
        public static RoutedCommand ContinuousMode { get { return EnsureCommand(); } }
        public static RoutedCommand ConvertToImage { get { return EnsureCommand(); } }
        public static RoutedCommand CopyLinkLocation { get { return EnsureCommand(); } }
        public static RoutedCommand CreateFileFromScanner { get { return EnsureCommand(); } }
        public static RoutedCommand CreateFromClipboard { get { return EnsureCommand(); } }
        public static RoutedCommand CreateFromImage { get { return EnsureCommand(); } }
        public static RoutedCommand CreateFromOfficeDocuments { get { return EnsureCommand(); } }
        public static RoutedCommand CreateFromScanner { get { return EnsureCommand(); } }
        public static RoutedCommand CropArea { get { return EnsureCommand(); } }
        public static RoutedCommand CropPages { get { return EnsureCommand(); } }
        public static RoutedCommand DeleteAllAnnotations { get { return EnsureCommand(); } }
        public static RoutedCommand DeletePageFromHoverMenu { get { return EnsureCommand(); } }
        public static RoutedCommand DeletePages { get { return EnsureCommand(); } }
        public static RoutedCommand DuplicatePages { get { return EnsureCommand(); } }
        public static RoutedCommand EditComment { get { return EnsureCommand(); } }
        public static RoutedCommand EditHyperlink { get { return EnsureCommand(); } }
        public static RoutedCommand EditPDF { get { return EnsureCommand(); } }
        public static RoutedCommand ExperimentalExport { get { return EnsureCommand(); } }
        public static RoutedCommand ExportToEPub { get { return EnsureCommand(); } }
        public static RoutedCommand ExportToExcel { get { return EnsureCommand(); } }
        public static RoutedCommand ExportToHtml { get { return EnsureCommand(); } }
        public static RoutedCommand ExportToPowerpoint { get { return EnsureCommand(); } }
        public static RoutedCommand ExportToRtf { get { return EnsureCommand(); } }
        public static RoutedCommand ExportToWord { get { return EnsureCommand(); } }
        public static RoutedCommand ExtractPages { get { return EnsureCommand(); } }
        public static RoutedCommand Find { get { return EnsureCommand(); } }
        public static RoutedCommand FitPage { get { return EnsureCommand(); } }
        public static RoutedCommand FitWidth { get { return EnsureCommand(); } }
        public static RoutedCommand Flatten { get { return EnsureCommand(); } }
        public static RoutedCommand FormEdit { get { return EnsureCommand(); } }
        public static RoutedCommand GoToSignatureField { get { return EnsureCommand(); } }
        public static RoutedCommand Highlight { get { return EnsureCommand(); } }
        public static RoutedCommand HighlightArea { get { return EnsureCommand(); } }
        public static RoutedCommand HighlightAreaDropDown { get { return EnsureCommand(); } }
        public static RoutedCommand HighlightDropDown { get { return EnsureCommand(); } }
        public static RoutedCommand HighlightOnly { get { return EnsureCommand(); } }
        public static RoutedCommand InsertAttachment { get { return EnsureCommand(); } }
        public static RoutedCommand InsertBlankPages { get { return EnsureCommand(); } }
        public static RoutedCommand InsertCheckMark { get { return EnsureCommand(); } }
        public static RoutedCommand InsertChildBookmark { get { return EnsureCommand(); } }
        public static RoutedCommand InsertCircle { get { return EnsureCommand(); } }
        public static RoutedCommand InsertDate { get { return EnsureCommand(); } }
        public static RoutedCommand InsertFreeDraw { get { return EnsureCommand(); } }
        public static RoutedCommand InsertFreeDrawEmbeded { get { return EnsureCommand(); } }
        public static RoutedCommand InsertFreeText { get { return EnsureCommand(); } }
        public static RoutedCommand InsertFreeTextCallout { get { return EnsureCommand(); } }
        public static RoutedCommand InsertFromScanner { get { return EnsureCommand(); } }
        public static RoutedCommand InsertImageFromClipboard { get { return EnsureCommand(); } }
        public static RoutedCommand InsertLine { get { return EnsureCommand(); } }
        public static RoutedCommand InsertNote { get { return EnsureCommand(); } }
        public static RoutedCommand InsertOnlinePicture { get { return EnsureCommand(); } }
        public static RoutedCommand InsertPagesFromFile { get { return EnsureCommand(); } }
        public static RoutedCommand InsertPicture { get { return EnsureCommand(); } }
        public static RoutedCommand InsertQuickSign { get { return EnsureCommand(); } }
        public static RoutedCommand InsertSiblingBookmark { get { return EnsureCommand(); } }
        public static RoutedCommand InsertSquare { get { return EnsureCommand(); } }
        public static RoutedCommand InsertStamp { get { return EnsureCommand(); } }
        public static RoutedCommand InsertText { get { return EnsureCommand(); } }
        public static RoutedCommand InsertTextBox { get { return EnsureCommand(); } }
        public static RoutedCommand InsertXMark { get { return EnsureCommand(); } }
        public static RoutedCommand LayerProperties { get { return EnsureCommand(); } }
        public static RoutedCommand NewSignature { get { return EnsureCommand(); } }
        public static RoutedCommand OpenAttachedFile { get { return EnsureCommand(); } }
        public static RoutedCommand OpenHyperlink { get { return EnsureCommand(); } }
        public static RoutedCommand PageLabels { get { return EnsureCommand(); } }
        public static RoutedCommand PastePlainText { get { return EnsureCommand(); } }
        public static RoutedCommand PrintPages { get { return EnsureCommand(); } }
        public static RoutedCommand RecognizeText { get { return EnsureCommand(); } }
        public static RoutedCommand RemoveHyperlink { get { return EnsureCommand(); } }
        public static RoutedCommand ReplaceImage { get { return EnsureCommand(); } }
        public static RoutedCommand ResetZoom { get { return EnsureCommand(); } }
        public static RoutedCommand RotatePageClockwiseFromHoverMenu { get { return EnsureCommand(); } }
        public static RoutedCommand RotatePageCounterclockwiseFromHoverMenu { get { return EnsureCommand(); } }
        public static RoutedCommand RotatePages { get { return EnsureCommand(); } }
        public static RoutedCommand RotatePagesClockwise { get { return EnsureCommand(); } }
        public static RoutedCommand RotatePagesCounterclockwise { get { return EnsureCommand(); } }
        public static RoutedCommand RotateViewClockwise { get { return EnsureCommand(); } }
        public static RoutedCommand RotateViewCounterclockwise { get { return EnsureCommand(); } }
        public static RoutedCommand SaveAttachedFile { get { return EnsureCommand(); } }
        public static RoutedCommand SendObjectToBack { get { return EnsureCommand(); } }
        public static RoutedCommand SetInteractionMode { get { return EnsureCommand(); } }
        public static RoutedCommand SetPageSize { get { return EnsureCommand(); } }
        public static RoutedCommand SetTouchMode { get { return EnsureCommand(); } }
        public static RoutedCommand SetViewModeContinuous { get { return EnsureCommand(); } }
        public static RoutedCommand SetViewModeSinglePage { get { return EnsureCommand(); } }
        public static RoutedCommand SetViewModeTwoPages { get { return EnsureCommand(); } }
        public static RoutedCommand SetViewModeTwoPagesContinuous { get { return EnsureCommand(); } }
        public static RoutedCommand ShowAlignmentGuides { get { return EnsureCommand(); } }
        public static RoutedCommand ShowFormProperties { get { return EnsureCommand(); } }
        public static RoutedCommand ShowMarkupPopout { get { return EnsureCommand(); } }
        public static RoutedCommand ShowNativeOpenDialog { get { return EnsureCommand(); } }
        public static RoutedCommand ShowObjectProperties { get { return EnsureCommand(); } }
        public static RoutedCommand ShowSignatureProperties { get { return EnsureCommand(); } }
        public static RoutedCommand SignDocument { get { return EnsureCommand(); } }
        public static RoutedCommand SignDocumentFromMenu { get { return EnsureCommand(); } }
        public static RoutedCommand SignField { get { return EnsureCommand(); } }
        public static RoutedCommand SinglePageMode { get { return EnsureCommand(); } }
        public static RoutedCommand SnapShot { get { return EnsureCommand(); } }
        public static RoutedCommand SplitFile { get { return EnsureCommand(); } }
        public static RoutedCommand StartReadMode { get { return EnsureCommand(); } }
        public static RoutedCommand StopInsertingAnnotation { get { return EnsureCommand(); } }
        public static RoutedCommand StoreDefaultProperties { get { return EnsureCommand(); } }
        public static RoutedCommand Strikeout { get { return EnsureCommand(); } }
        public static RoutedCommand SwitchContentEditing { get { return EnsureCommand(); } }
        public static RoutedCommand SwitchEditing { get { return EnsureCommand(); } }
        public static RoutedCommand TimestampDocument { get { return EnsureCommand(); } }
        public static RoutedCommand TimestampServerSettings { get { return EnsureCommand(); } }
        public static RoutedCommand TranslatePDF { get { return EnsureCommand(); } }
        public static RoutedCommand TwoPagesContinuousMode { get { return EnsureCommand(); } }
        public static RoutedCommand TwoPagesMode { get { return EnsureCommand(); } }
        public static RoutedCommand Underline { get { return EnsureCommand(); } }
        public static RoutedCommand ValidateAllSignatures { get { return EnsureCommand(); } }
        public static RoutedCommand ValidateSignature { get { return EnsureCommand(); } }
        public static RoutedCommand ViewModeContinuous { get { return EnsureCommand(); } }
        public static RoutedCommand ViewModeSinglePage { get { return EnsureCommand(); } }
        public static RoutedCommand ViewModeTwoPages { get { return EnsureCommand(); } }
        public static RoutedCommand ViewModeTwoPagesContinuous { get { return EnsureCommand(); } }
        public static RoutedCommand ViewSignedVersion { get { return EnsureCommand(); } }

        public override string ApplicationCommandsName => "PDFCommon";

        /// <summary>
        /// Where the code generator writes this class, beside this file.
        /// </summary>
        public override string CodeFilePrefix => "PDFCommands";

        /// <summary>
        /// No descriptor is added: the PDF programs' control resources are in no part.
        /// </summary>
        public override void InitializeCommandDescriptors()
        {
        }
    }
}
