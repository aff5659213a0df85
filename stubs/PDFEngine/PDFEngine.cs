// Stand-in for the PDF engine's native half, the C++ library that 083_PDF's wrapper calls: its
// types (CPdf..., CXps..., NativeCppBlock..., Handle...) as unsafe structs and its global functions
// (PDFEngine.Module1, the base of the wrapper's Module1), with exactly the members and signatures
// that the wrapper uses. The engine is a renderer and is not rebuilt: DocumentOpen reads a file
// through PdfPig only for its page count and each page's boxes and rotation; the document has no
// restrictions, and rendering draws a blank white page. A page has no content or text, and keeps the
// annotations added to it (Annotations.cs); a save writes the file as it was opened to the path asked
// (signing and time-stamping answer -989); the other queries give empty results, and a call whose
// result the wrapper checks answers -989, the engine's code for an unsupported operation, so that
// the program's own error path runs, except where no such path would catch it and the program would
// end: there the call answers done, and a setter keeps its value (the view's rotation, a page's).
using System;
using System.Runtime.InteropServices;
using tesseract;
using UglyToad.PdfPig.Tokens;

public enum __scrt_native_startup_state { __scrt_native_startup_not_started }
public unsafe struct abm { }
public unsafe struct ActionArrayHandle { }
public unsafe struct adg { }
public unsafe struct adh { }
public unsafe struct adj { }
public unsafe struct adm { }
public unsafe struct adn { }
public unsafe struct ado { }
public unsafe struct adp { }
public unsafe struct ads { }
public unsafe struct ae {
    public unsafe struct __clr_placement_new_t { }
}
public unsafe struct af {
    public unsafe struct __clr_placement_new_t { }
}
public unsafe struct ag {
    public unsafe struct __clr_placement_new_t { }
}
public unsafe struct aj {
    public unsafe struct __clr_placement_new_t { }
}
public unsafe struct an {
    public unsafe struct __clr_placement_new_t { }
}
public unsafe struct ao {
    public unsafe struct __clr_placement_new_t { }
}
public unsafe struct ap {
    public unsafe struct __clr_placement_new_t { }
}
public unsafe struct aq {
    public unsafe struct __clr_placement_new_t { }
}
public unsafe struct at {
    public unsafe struct __clr_placement_new_t { }
}
public unsafe struct au {
    public unsafe struct __clr_placement_new_t { }
}
public unsafe struct bc { }
public unsafe struct BitmapHandle { }
public unsafe struct bl {
    public unsafe struct __clr_placement_new_t { }
}
public unsafe struct BlockArray { }
public unsafe struct bo {
    public unsafe struct __clr_placement_new_t { }
}
public unsafe struct bq {
    public unsafe struct __clr_placement_new_t { }
}
public unsafe struct ByteBuffer { }
public unsafe struct CertificateStore { }
public unsafe struct CEventHandler { }
public unsafe struct CEventHandlerJSPlugin { }
public unsafe struct CEventHandlerXfaPlugin { }
public unsafe struct CharHandle { }
public unsafe struct CPdfAction {
    public enum TType { Unknown, GoTo, GoToR, Launch, URI, Named, JavaScript, ResetForm }
    public TType GetActionType() { return TType.Unknown; }
    public void Release() { }
}
public unsafe struct CPdfActionLaunch {
    public CPdfFileSpecification* GetFileSpecification() { return default; }
}
public unsafe struct CPdfActionNamed { }
public unsafe struct CPdfActionSequence { }
public unsafe struct CPdfAnnotation {
    public enum TBorderStyle {    }
    public enum TJustification {    }
    public enum TLineEnding {    }
    public enum TType { Unknown, Text, Link, FreeText, Line, Square, Circle, Polygon, PolyLine, Highlight, Underline, StrikeOut, Stamp, Ink, Popup, FileAttachment, Widget, Redact, Sound }
    public long m_pName;
    // What PageAddAnnotation made (Annotations.cs): the type, page, id and rectangle of an annotation that the stand-in keeps.
    public TType Type;
    public CPdfPage* Page;
    public uint Id;
    public double Left, Bottom, Right, Top;
    public void Release() { }
    public TType GetAnnotationType() { fixed (CPdfAnnotation* self = &this) return self != null ? Type : TType.Unknown; }
    public uint GetObjectNumber() { fixed (CPdfAnnotation* self = &this) return self != null ? Id : 0; }
    public uint GetGenerationNumber() { return default; }
}
public unsafe struct CPdfAnnotationAppearance { }
public unsafe struct CPdfAnnotationAppearanceBase {
    public enum THighlightMode {    }
}
public unsafe struct CPdfArray { }
public unsafe struct CPdfAsciiStringBuffer { }
public unsafe struct CPdfAsyncTask { }
public unsafe struct CPdfAsyncTaskObserver { }
public unsafe struct CPdfBasePolyLineAnnotation { }
public unsafe struct CPdfBitmapImpl { }
public unsafe struct CPdfButtonField { }
public unsafe struct CPdfCancellationSignal { }
public unsafe struct CPdfCancellationSignalImpl { }
public unsafe struct CPdfCertBasicConstraints { }
public unsafe struct CPdfCertificate {
    public void Release() { }
}
public unsafe struct CPdfCertificateImpl { }
public unsafe struct CPdfCertificateName { }
public unsafe struct CPdfCertKeyUsage { }
public unsafe struct CPdfCertXKeyUsage { }
public unsafe struct CPdfChoiceField {
    public int AddOption(char* a0, char* a1, ulong* a2) { return -989; }
}
public unsafe struct CPdfColorSpace { }
public unsafe struct CPdfCompressionOptions { }
public unsafe struct CPdfConsoleExecEvent { }
public unsafe struct CPdfContentStreamElement { }
public unsafe struct CPdfDateTime { }
public unsafe struct CPdfDestination {
    public enum TType {    }
    public void Release() { }
}
public unsafe struct CPdfDeviceGray { }
public unsafe struct CPdfDeviceRGB { }
public unsafe struct CPdfDictionary { }
public unsafe struct CPdfDimensionAnnotation { }
public unsafe struct CPdfDocument {
    public unsafe struct PageRange { }
    // What DocumentOpen read of the file: its pages, in native memory that the stand-in keeps; its
    // form, which holds no field; the rotation of its view, which turns every page; and the file's path.
    // Modified: a change was taken (an annotation, a page's rotation, removed pages)
    // since the file was opened or last saved (OnSaveSuccess); the view's rotation is none.
    public int PageCount;
    public CPdfPage* Pages;
    public CPdfForm* Form;
    public int Rotation;
    public char* FilePath;
    public bool Modified;
    public int GetSignaturesStatus() { return default; }
    public long GetOriginalFileSize() { return default; }
    // A save writes the file as it was opened to the path asked (the stand-in draws no changes, so it writes none).
    public int Save(char* a0, bool a1, bool a2) { return WriteFile(a0); }
    public int SaveEncrypted(char* a0, char* a1, char* a2, int a3, bool a4, int a5) { return WriteFile(a0); }
    public int Sign(char* a0, byte* a1, int a2, bool a3, int a4, int a5, CPdfSignatureFormField* a6) { return -989; }
    public int Timestamp(char* a0, char* a1) { return -989; }
    public int SaveCopy(char* a0) { return WriteFile(a0); }
    public int SaveRevision(char* a0, int a1) { return WriteFile(a0); }
    private int WriteFile(char* path) {
        try {
            string source = new string(FilePath), target = new string(path);
            if (!string.Equals(System.IO.Path.GetFullPath(source), System.IO.Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                System.IO.File.Copy(source, target, true);
            return 0;
        } catch (Exception) {
            return -989;
        }
    }
    public int ResetForm(CPdfAction* a0) { return -989; }
    // The form holds no field, so nothing stops it being saved writable.
    public bool CanSaveWritableForm() { return true; }
    public void ClearFocus() { }
    public static void Close(CPdfDocument* a0, bool a1) { }
    public void DisableInteractiveFeatures() { }
    public void DisableModifications() { }
    public int EmbedAnnotation(uint a0, uint a1) { return -989; }
    public int EmbedAnnotations(bool a0) { return -989; }
    public void EnableInteractiveFeatures() { }
    public void EnableModifications() { }
    public int EvaluateScript(char* a0, char* a1) { return -989; }
    public int ExportXFA(char* a0, char* a1) { return -989; }
    // The stand-in draws no page labels: a new label range answers done and is not kept (a page has none).
    public int ExtendPrecedingPageLabelRange(uint a0, uint a1) { return 0; }
    public int GetCurrentStateId() { return default; }
    public CPdfForm* GetForm() { return Form; }
    // A document that the stand-in opened has no restrictions (-1, every permission).
    public ulong GetFullAccessPermissions() { fixed (CPdfDocument* self = &this) return self != null ? ulong.MaxValue : 0; }
    public CPdfOutline* GetOutline() { return default; }
    public int GetPageCount() { fixed (CPdfDocument* self = &this) return self != null ? PageCount : 0; }
    public int GetPageLabelStyle(uint a0) { return default; }
    public char* GetPasswordString() { return default; }
    public ulong GetPermissions() { fixed (CPdfDocument* self = &this) return self != null ? ulong.MaxValue : 0; }
    public int HasAnyIdsMarkedAsQuickSign() { return default; }
    public int ImportPages(CPdfDocument* a0, uint a1, uint a2, uint a3, bool a4) { return -989; }
    public int ImportXFA(char* a0, char* a1) { return -989; }
    public int InsertPages(uint a0, uint a1, CPdfRect* a2, double a3, bool a4) { return -989; }
    public bool InteractiveFeaturesEnabled() { return default; }
    public int IsBeingSaved() { return default; }
    public int IsClosed() { return default; }
    public int IsDocumentModified() { return Modified ? 1 : 0; }
    public bool IsEventQueueEmpty() { return default; }
    public bool IsProcessingScript() { return default; }
    public int IsReadOnly() { return default; }
    public int IsSigned() { return default; }
    public int IsTagged() { return default; }
    public int LockFile(char* a0, CPdfFile** a1) { return -989; }
    public int OnSaveSuccess() { Modified = false; return 0; }
    public void PauseScripts() { }
    public int PostEvent(CPdfEvent* a0) { return -989; }
    public int PushState(CPdfDictionary* a0, bool a1) { return -989; }
    public void Release() { }
    public int RequiresPassword() { return default; }
    public int RestoreLastStableState() { return -989; }
    public void ResumeScripts() { }
    public int SaveOptimized(char* a0, bool a1, int a2, double a3) { return WriteFile(a0); }
    public void SetCurrentPage(CPdfPage* a0) { }
    public void SetCurrentPage(ulong a0) { }
    public int SetPassword(char* a0) { return default; }
    public int SetRotation(int a0) { Rotation = a0; return 0; }
    public int CanUndo() { return default; }
    public int CanRedo() { return default; }
    public int Undo() { return -989; }
    public int Redo() { return -989; }
    public int GetPageMode() { return default; }
    public char* GetVersion() { return default; }
    public char* GetInfoEntry(char* a0) { return default; }
    public int SetInfoEntry(char* a0, char* a1) { return -989; }
    public char* GetPageLabel(uint a0) { return default; }
    public CPdfOptionalContent* GetOptionalContent() { return default; }
}
public unsafe struct CPdfDocumentBase { }
public unsafe struct CPdfDocumentEnvironment { }
public unsafe struct CPdfDocumentEnvironmentImpl { }
public unsafe struct CPdfDocumentInfo { }
public unsafe struct CPdfDocumentObserverImpl { }
public unsafe struct CPdfEnvironment { }
public unsafe struct CPdfEvent { }
public unsafe struct CPdfEventHandlerBase { }
public unsafe struct CPdfEventHandlerJSPlugin { }
public unsafe struct CPdfFile {
    public void Release() { }
}
public unsafe struct CPdfFileAttachmentAnnotation { }
public unsafe struct CPdfFileSpecification {
    public void Release() { }
}
public unsafe struct CPdfFileWin { }
public unsafe struct CPdfFilter { }
public unsafe struct CPdfFontDescriptor { }
public unsafe struct CPdfForm {
    public int AddButtonField(char* a0, CPdfButtonField** a1) { return -989; }
    public int AddChoiceField(char* a0, CPdfChoiceField** a1) { return -989; }
    public int AddSignatureField(char* a0, CPdfSignatureFormField** a1) { return -989; }
    public int AddTextField(char* a0, CPdfTextFormField** a1) { return -989; }
    public void Release() { }
}
public unsafe struct CPdfFormField {
    public void Release() { }
}
public unsafe struct CPdfFormLayoutRoot { }
public unsafe struct CPdfFreeTextAnnotation { }
public unsafe struct CPdfFTFace { }
public unsafe struct CPdfGraphics {
    public enum TPathFillingRule {    }
}
public unsafe struct CPdfHash { }
public unsafe struct CPdfHttpRequest { }
public unsafe struct CPdfImageLayout { }
public unsafe struct CPdfImportPagesTask {
    public void Release() { }
}
public unsafe struct CPdfIndirectObject { }
public unsafe struct CPdfIndirectObjectWithData { }
public unsafe struct CPdfInkAnnotation { }
public unsafe struct CPdfJSValue { }
public unsafe struct CPdfLayoutBlock { }
public unsafe struct CPdfLayoutElement {
    public void Release() { }
}
public unsafe struct CPdfLayoutRoot { }
public unsafe struct CPdfLineAnnotation {
    public enum CaptionPosition {    }
}
public unsafe struct CPdfLinkAnnotation { }
public unsafe struct CPdfLoadDocumentObserver {
    public void Release() { }
}
public unsafe struct CPdfLoadPageLayoutTask { }
public unsafe struct CPdfLoadPageObserver {
    public void Release() { }
}
public unsafe struct CPdfLock { }
public unsafe struct CPdfLogicalStructureFragment {
    public unsafe struct Range { }
}
public unsafe struct CPdfMatrix { }
public unsafe struct CPdfMeasure {
    public void Release() { }
}
public unsafe struct CPdfNameDictionary { }
public unsafe struct CPdfNumberFormat {
    public enum DisplayFraction {    }
    public enum UnitLabelPosition {    }
    public void Release() { }
}
public unsafe struct CPdfObject {
    public void Release() { }
}
public unsafe struct CPdfObjectIdentifier { }
public unsafe struct CPdfOCGTree {
    public int GetChildCount() { return default; }
    public CPdfOCGTree* GetChild(int a0) { return default; }
    public CPdfOptionalContentGroup* GetGroup() { return default; }
}
public unsafe struct CPdfOperatorExecutor { }
public unsafe struct CPdfOperatorExecutorBase { }
public unsafe struct CPdfOptionalContent {
    public CPdfOCGTree* GetTree() { return default; }
    public int IsOn(CPdfOptionalContentGroup* a0) { return default; }
    public int Toggle(CPdfOptionalContentGroup* a0) { return -989; }
}
public unsafe struct CPdfOptionalContentConfiguration { }
public unsafe struct CPdfOptionalContentGroup {
    public char* GetName() { return default; }
    public int SetName(char* a0) { return -989; }
    public int IsLocked() { return default; }
    public int SetLocked(bool a0) { return -989; }
    public int GetInitialState() { return default; }
    public int SetInitialState(int a0) { return -989; }
    public void GetObjectId(uint* a0, uint* a1) { }
}
public unsafe struct CPdfOptionalContentObserver { }
public unsafe struct CPdfOutline {
    public CPdfOutlineItem* GetItem(ulong a0) { return default; }
    public ulong GetItemCount() { return default; }
}
public unsafe struct CPdfOutlineContainer { }
public unsafe struct CPdfOutlineItem {
    public CPdfOutlineItem* GetChild(ulong a0) { return default; }
    public ulong GetChildCount() { return default; }
    public char* GetTitle() { return default; }
    public int SetTitle(char* a0) { return -989; }
    public bool IsBold() { return default; }
    public bool IsItalic() { return default; }
    public uint GetColor() { return default; }
    public bool IsOpen() { return default; }
    public CPdfAction* GetAction() { return default; }
}
public unsafe struct CPdfPage {
    // The page's crop and media boxes (unrotated, in user units), unit and rotation, as PdfPig read them, and its document.
    public double Left, Bottom, Width, Height, MediaLeft, MediaBottom, MediaRight, MediaTop, UserUnit;
    public int Rotation;
    public CPdfDocument* Document;
    // The rotation that the page is shown in: its own and its document's view's, in 0, 90, 180 or 270.
    public int ShownRotation { get { int rotation = (Rotation + Document->Rotation) % 360; return rotation < 0 ? rotation + 360 : rotation; } }
    public void Release() { }
}
public unsafe struct CPdfPageImporter {
    public void Release() { }
}
public unsafe struct CPdfPageLayoutRoot {
    public int InsertImage(CPdfMatrix* a0, uint a1, uint a2, CPdfLayoutBlock* a3, CPdfLayoutElement* a4, CPdfImageLayout** a5) { return -989; }
    public int InsertImage(CPdfPoint* a0, double a1, uint a2, uint a3, CPdfLayoutBlock* a4, CPdfLayoutElement* a5, CPdfImageLayout** a6) { return -989; }
}
public unsafe struct CPdfPageModificationsDispatcher { }
public unsafe struct CPdfPageRichText {
    public void Release() { }
}
public unsafe struct CPdfParser { }
public unsafe struct CPdfPathLayout { }
public unsafe struct CPdfPattern { }
public unsafe struct CPdfPoint { }
public unsafe struct CPdfPolygonAnnotation { }
public unsafe struct CPdfPolyLineAnnotation { }
public unsafe struct CPdfPrivateKey {
    public void Release() { }
}
public unsafe struct CPdfPrivateKeyImpl { }
public unsafe struct CPdfProgressListenerImpl { }
public unsafe struct CPdfPSInterpreter { }
public unsafe struct CPdfQuadrilateral { }
public unsafe struct CPdfReadOnlyPageLayoutHost { }
public unsafe struct CPdfRect { }
public unsafe struct CPdfRectilinearMeasure { }
public unsafe struct CPdfRedactAnnotation { }
public unsafe struct CPdfRefObjectBase { }
public unsafe struct CPdfRemoteIdentity {
    public void Release() { }
}
public unsafe struct CPdfRemoteIdentityStore {
    public void Release() { }
}
public unsafe struct CPdfRemoteIdentityStoreEnum { }
public unsafe struct CPdfResourceCache { }
public unsafe struct CPdfRichTextElementExtension { }
public unsafe struct CPdfRichTextStyle {
    public enum TAlign {    }
    public enum Unit { Normal, Percent, Points }
}
public unsafe struct CPdfSecurityHandler {
    public void Release() { }
}
public unsafe struct CPdfShadingLayout { }
public unsafe struct CPdfShapeAnnotation { }
public unsafe struct CPdfSignature {
    public void Release() { }
}
public unsafe struct CPdfSignatureCapabilities {
    public enum TDigestAlgorithm {    }
}
public unsafe struct CPdfSignatureFormField {
    public ulong GetLockFieldCount() { return default; }
    public char* GetLockFieldName(ulong a0) { return default; }
    public bool HasLockAction() { return default; }
}
public unsafe struct CPdfSignatureReference {
    public enum TFieldLockAction {    }
}
public unsafe struct CPdfSignatureValue { }
public unsafe struct CPdfSimpleObject { }
public unsafe struct CPdfStandardSecurityHandler { }
public unsafe struct CPdfStream { }
public unsafe struct CPdfStringBuffer { }
public unsafe struct CPdfSystemFontLocator { }
public unsafe struct CPdfSystemIcons { }
public unsafe struct CPdfTaskHandle { }
public unsafe struct CPdfTempEnvironment { }
public unsafe struct CPdfText {
    public void Release() { }
    public void SetCursor(ulong a0, bool a1, bool a2) { }
}
public unsafe struct CPdfTextFormField { }
public unsafe struct CPdfTextMarkupAnnotation { }
public unsafe struct CPdfTextRecognizerImpl { }
public unsafe struct CPdfTimeStamp {
    public void Release() { }
}
public unsafe struct CPdfVariableTextBlock {
    public int Format(ulong a0, ulong a1, CPdfRichTextStyle* a2, bool a3) { return -989; }
    public int Replace(ulong a0, ulong a1, ObjectHandleAlt* a2, int a3, ulong* a4) { return -989; }
    public int Replace(ulong a0, ulong a1, char* a2, bool a3, ulong* a4) { return -989; }
}
public unsafe struct CPdfWidgetAnnotation { }
public unsafe struct CPdfXObjectImage { }
public unsafe struct CPdfXObjectLayout { }
public unsafe struct CPdfXObjectStream {
    public unsafe struct CDataHandler { }
}
public unsafe struct CXpsCharProcOperatorExecutor { }
public unsafe struct CXpsGraphics {
    public enum TGraphicsState {    }
    public enum TPathElement {    }
}
public unsafe struct CXpsOperatorExecutor { }
public unsafe struct DerivedTreeA { }
public unsafe struct DerivedTreeB { }
public unsafe struct di { }
public unsafe struct DocumentObserverHandle { }
public unsafe struct DoubleArrayHandle { }
public unsafe struct ElementArray { }
public unsafe struct EnvironmentHandle { }
public unsafe struct ErrorMessageHandle { }
public unsafe struct EventHandlerHandle { }
public unsafe struct EventHandleStruct { }
public unsafe struct FnArrayHandle { }
public unsafe struct FormFieldArrayHandle { }
public unsafe struct HandleDj { }
public unsafe struct HandleDk { }
public unsafe struct HandleDl { }
public unsafe struct HandleEi { }
public unsafe struct HandleEj { }
public unsafe struct HandleEk { }
public unsafe struct HandleEl { }
public unsafe struct HandleEz { }
public unsafe struct HandleFa { }
public unsafe struct HandleFz {
    public unsafe struct ConstNodeIterator { }
    public unsafe struct NodeIterator { }
    public enum TNode {    }
}
public unsafe struct HandleTx { }
public unsafe struct HandleTy { }
public unsafe struct HandleUf {
    public unsafe struct ConstNodeIterator { }
    public unsafe struct NodeIterator { }
    public enum TNode {    }
}
public unsafe struct HttpClientHolder { }
public unsafe struct HttpRequestMessageHolder { }
public unsafe struct HttpSupport {
    public unsafe struct Detail {
        public unsafe struct Request { }
    }
}
public unsafe struct IPdfAsyncTaskInternal {
    public void Release() { }
}
public unsafe struct IPdfCancellationSignal { }
public unsafe struct IPdfDocumentObserver { }
public unsafe struct IPdfEnvironment { }
public unsafe struct IPdfImageData { }
public unsafe struct IPdfRefObject { }
public unsafe struct IPdfSyncLock { }
public unsafe struct LanguageSupport { }
public unsafe struct LayoutBlockArray { }
public unsafe struct LayoutChildArray { }
public unsafe struct LayoutNodeTree {
    public enum TNode {    }
}
public unsafe struct LayoutNodeTreeA { }
public unsafe struct LayoutNodeTreeB { }
public unsafe struct LayoutNodeTreeC { }
public unsafe struct LayoutNodeValue { }
public unsafe struct LayoutRootHandle { }
public unsafe struct LogicalRangeList {
    public unsafe struct ConstIterator { }
    public unsafe struct Iterator { }
    public unsafe struct Node { }
}
public unsafe struct lv { }
public unsafe struct mc { }
public unsafe struct md { }
public unsafe struct me { }
public unsafe struct mf { }
namespace msdraw {
    public unsafe struct IncrementalIterationHandle { }
}
public unsafe struct NativeCppBlock001 { }
public unsafe struct NativeCppBlock002 { }
public unsafe struct NativeCppBlock003 { }
public unsafe struct NativeCppBlock004 { }
public unsafe struct NativeCppBlock005 { }
public unsafe struct NativeCppBlock006 { }
public unsafe struct NativeCppBlock009 { }
public unsafe struct NativeCppBlock010 { }
public unsafe struct NativeCppBlock011 { }
public unsafe struct NativeCppBlock012 { }
public unsafe struct NativeCppBlock013 { }
public unsafe struct NativeCppBlock014 { }
public unsafe struct NativeCppBlock015 { }
public unsafe struct NativeCppBlock016 { }
public unsafe struct NativeCppBlock019 { }
public unsafe struct NativeCppBlock020 { }
public unsafe struct NativeCppBlock023 { }
public unsafe struct NativeCppBlock026 { }
public unsafe struct NativeCppBlock027 { }
public unsafe struct NativeCppBlock029 { }
public unsafe struct NativeCppBlock030 { }
public unsafe struct NativeCppBlock031 { }
public unsafe struct NativeCppBlock032 { }
public unsafe struct NativeCppBlock033 { }
public unsafe struct NativeCppBlock036 { }
public unsafe struct NativeCppBlock037 { }
public unsafe struct NativeCppBlock038 { }
public unsafe struct NativeCppBlock039 { }
public unsafe struct NativeCppBlock040 { }
public unsafe struct NativeCppBlock041 { }
public unsafe struct NativeCppBlock042 { }
public unsafe struct NativeCppBlock045 { }
public unsafe struct NativeCppBlock046 { }
public unsafe struct NativeCppBlock047 { }
public unsafe struct NativeCppBlock048 { }
public unsafe struct NativeCppBlock050 { }
public unsafe struct NativeCppBlock051 { }
public unsafe struct NativeCppBlock057 { }
public unsafe struct NativeCppBlock058 { }
public unsafe struct NativeCppBlock059 { }
public unsafe struct NativeCppBlock060 { }
public unsafe struct NativeCppBlock061 { }
public unsafe struct NativeCppBlock062 { }
public unsafe struct NativeCppBlock063 { }
public unsafe struct NativeCppBlock064 { }
public unsafe struct NativeCppBlock065 { }
public unsafe struct NativeCppBlock066 { }
public unsafe struct NativeCppBlock067 { }
public unsafe struct NativeCppBlock068 { }
public unsafe struct NativeCppBlock070 { }
public unsafe struct NativeCppBlock074 { }
public unsafe struct NativeCppBlock075 { }
public unsafe struct NativeCppBlock078 { }
public unsafe struct NativeCppBlock079 { }
public unsafe struct NativeCppBlock081 { }
public unsafe struct NativeCppBlock082 { }
public unsafe struct NativeCppBlock083 { }
public unsafe struct NativeCppBlock084 { }
public unsafe struct NativeCppBlock092 { }
public unsafe struct NativeCppBlock093 { }
public unsafe struct NativeCppBlock094 { }
public unsafe struct NativeCppBlock098 { }
public unsafe struct NativeCppBlock099 { }
public unsafe struct NativeCppBlock100 { }
public unsafe struct NativeCppBlock101 { }
public unsafe struct NativeCppBlock102 { }
public unsafe struct NativeCppBlock103 { }
public unsafe struct NativeCppBlock104 { }
public unsafe struct NativeCppBlock105 { }
public unsafe struct NativeCppBlock106 { }
public unsafe struct NativeCppBlock109 { }
public unsafe struct NativeCppBlock110 { }
public unsafe struct NativeCppBlock113 { }
public unsafe struct NativeCppBlock117 { }
public unsafe struct NativeCppBlock118 { }
public unsafe struct NativeCppBlock119 { }
public unsafe struct NativeCppBlock120 { }
public unsafe struct NativeCppBlock122 { }
public unsafe struct NativeCppBlock123 { }
public unsafe struct NativeCppBlock124 { }
public unsafe struct NativeCppBlock129 { }
public unsafe struct NativeTextBuffer { }
public unsafe struct nk { }
public unsafe struct nl { }
public unsafe struct ObjectHandleAlt {
    public void Release() { }
}
public unsafe struct ObjectIdentifierArrayHandle { }
public unsafe struct OcgTreeArray { }
public unsafe struct OptionalContentWeakHandle { }
public unsafe struct OutlineItemArray { }
public unsafe struct oy {
    public unsafe struct Iterator { }
}
public unsafe struct PageArray { }
public unsafe struct PageRangeHandle { }
public unsafe struct PageReferenceHandle { }
public unsafe struct PathString { }
namespace PDF {
    public unsafe struct CertificateStore { }
    public unsafe struct NativeMethods {
        public static int PageLayoutInsertImage(void* a0, CPdfPoint* a1, double a2, uint a3, uint a4, CPdfImageLayout** a5) { return -989; }
        public static int PageLayoutInsertTextBlock(void* a0, CPdfPoint* a1, CPdfRichTextStyle* a2, CPdfVariableTextBlock** a3) { return -989; }
        public static int PageLayoutRecoverPage(void* a0) { return -989; }
        public static int PageLayoutSaveChanges(void* a0) { return -989; }
    }
}
public unsafe struct PluginHandle { }
public unsafe struct PointArrayHandle { }
public unsafe struct PrivateKeyArray { }
public unsafe struct Progress { }
public unsafe struct ProgressHandle { }
public unsafe struct QaArrayHandle { }
public unsafe struct QbArrayHandle { }
public unsafe struct qj { }
public unsafe struct QkHandle { }
public unsafe struct QuadrilateralArrayHandle { }
public unsafe struct QuadrilateralList {
    public unsafe struct ConstIterator { }
    public unsafe struct Iterator { }
    public unsafe struct Node { }
}
public unsafe struct RandomNumberGeneratorHolder { }
public unsafe struct RectArray { }
public unsafe struct RedBlackTree {
    public unsafe struct Iterator { }
    public enum TNode {    }
}
public unsafe struct ReferencedBlock { }
public unsafe struct RefPointer { }
public unsafe struct RefPointerA { }
public unsafe struct RefPointerB { }
public unsafe struct RemoteIdentityArray { }
public unsafe struct RequestHolder { }
public unsafe struct sb { }
public unsafe struct ScriptEngineHandle { }
namespace std {
    public unsafe struct _Iterator_base12 { }
    public unsafe struct EmptyBaseA { }
    public unsafe struct EmptyBaseB { }
    public unsafe struct exception_ptr { }
}
public unsafe struct StreamHandle { }
public unsafe struct StringHandle { }
public unsafe struct TaskHandle { }
public unsafe struct TaskHolder { }
namespace tesseract {
    public unsafe struct LTRResultIterator { }
    public unsafe struct ResultIterator { }
    public unsafe struct TessBaseAPI { }
    public enum OcrEngineMode { OEM_DEFAULT }
}
public unsafe struct TextHandle { }
public unsafe struct TPdfBitmap {
    // Width x height pixels of 4 bytes (BGRA) over the caller's buffer.
    public int Width, Height;
    public byte* Pixels;
    public void Release() { fixed (TPdfBitmap* self = &this) Marshal.FreeHGlobal((IntPtr)self); }
}
public unsafe struct TPdfPixelFormat { }
public unsafe struct TreeHandle {
    public enum TNode {    }
    public unsafe struct TreeCursorHandle { }
    public unsafe struct TreeKeyHandle { }
}
public unsafe struct TreeLy { }
public unsafe struct TreeLz { }
public unsafe struct TreeMa { }
public unsafe struct TreeNodeEntry { }
public unsafe struct UintHandle { }
// The PDF objects that the wrapper builds (a stamp's appearance, an image): the stand-in draws and
// saves none of them, so their entries are taken and not kept.
public unsafe struct UnsafeNativeMethods {
    public static int AppendToPdfArray(CPdfArray* a0, uint a1, uint a2) { return 0; }
    public static int AppendToPdfArray(CPdfArray* a0, int a1) { return 0; }
    public static int AppendToPdfArray(CPdfArray* a0, float a1) { return 0; }
    public static int AppendToPdfArray(CPdfArray* a0, sbyte* a1) { return 0; }
    public static CPdfArray* CreatePdfArray() { return default; }
    public static CPdfDictionary* CreatePdfDictionary() { return default; }
    public static int GetPdfArraySize(CPdfArray* a0) { return default; }
    public static void ReleasePdfArray(CPdfArray* a0) { }
    public static int AppendToPdfArray(CPdfArray* a0, double a1) { return 0; }
    public static int AppendToPdfArray(CPdfArray* a0, byte* a1, uint a2) { return 0; }
    public static int GetPdfDictionarySize(CPdfDictionary* a0) { return default; }
    public static void ReleasePdfDictionary(CPdfDictionary* a0) { }
    public static int SetPdfDictionaryValue(CPdfDictionary* a0, sbyte* a1, int a2) { return 0; }
    public static int SetPdfDictionaryValue(CPdfDictionary* a0, sbyte* a1, double a2) { return 0; }
    public static int SetPdfDictionaryValue(CPdfDictionary* a0, sbyte* a1, uint a2, uint a3) { return 0; }
    public static int SetPdfDictionaryValue(CPdfDictionary* a0, sbyte* a1, CPdfArray* a2) { return 0; }
    public static int SetPdfDictionaryValue(CPdfDictionary* a0, sbyte* a1, CPdfDictionary* a2) { return 0; }
    public static int SetPdfDictionaryName(CPdfDictionary* a0, sbyte* a1, sbyte* a2) { return 0; }
    public static int SetPdfDictionaryString(CPdfDictionary* a0, sbyte* a1, char* a2) { return 0; }
}
public unsafe struct UriHolder { }
public unsafe struct ValueTypeHandle { }
public unsafe struct WeakNameDictionaryHandle { }
public unsafe struct WeakNameEntry { }
public unsafe struct X509CertificateHolder { }
namespace xfa {
    public unsafe struct Xfa { }
}
/// <summary>
/// The C++ runtime's list of what runs when the module's application domain unloads.
/// </summary>
public class ModuleUninitializer
{
        public static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        public void AddHandler(System.EventHandler handler)
        {
                System.AppDomain.CurrentDomain.DomainUnload += handler;
        }
}

namespace PDFEngine {
public unsafe partial class Module1 {
    public static ulong __exit_list_size_app_domain;
    public static delegate*<void>* __onexitbegin_app_domain;
    public static delegate*<void>* __onexitend_app_domain;
    public static __scrt_native_startup_state __scrt_current_native_startup_state;
    public static uint __scrt_native_dllmain_reason;
    public static int fkm;
    public static Progress fko;
    public static Progress fkq;
    public static bool fkr;
    public static bool fkt;
    public static long fku;
    public static int fkv;
    public static bool fkw;
    public static bool fkx;
    public static Progress fky;
    public static bool fkz;
    public static Progress fla;
    public static delegate*<void>* fmw;
    public static ulong fmx;
    public static long fmy;
    public static int fmz;
    public static delegate*<void>* fna;
    public static void __ExceptionPtrDestroy(void* a0) { }
    public static void _app_exit_callback() { }
    public static void _cexit() { }
    public static void _exit_callback() { }
    public static int ActionSequenceAddAction(CPdfActionSequence* a0, CPdfAction* a1, bool a2) { return -989; }
    public static int ActionSequenceCreateCompositeAction(CPdfActionSequence* a0, CPdfDocument* a1, CPdfAction** a2) { return -989; }
    public static void ActionSequenceDestroy(CPdfActionSequence* a0) { }
    public static int ActionSequenceInsertAction(CPdfActionSequence* a0, ulong a1, CPdfAction* a2) { return -989; }
    public static CPdfDestination* ActionGoToGetDestination(CPdfAction* a0) { return default; }
    public static CPdfActionSequence* ActionSequenceConstruct(CPdfActionSequence* a0) { return a0; }
    public static CPdfAction* ActionSequenceGetAction(CPdfActionSequence* a0, ulong a1) { return default; }
    public static ulong ActionSequenceGetCount(CPdfActionSequence* a0) { return default; }
    public static int ActionSequenceLoad(CPdfActionSequence* a0, CPdfDocument* a1, CPdfAction* a2) { return a2 == null ? 0 : -989; }
    public static int ActionSequenceRemoveAction(CPdfActionSequence* a0, ulong a1) { return 0; }
    public static int CertificateGetChainStatus(CPdfCertificate* a0) { return default; }
    public static int CertificateGetStatus(CPdfCertificate* a0) { return default; }
    public static bool CertificateIsTrusted(CPdfCertificate* a0) { return default; }
    public static bool CertificateIsRevocationCheckPerformed(CPdfCertificate* a0) { return default; }
    public static void cjv(void* a0, uint a1) { }
    public static int CompareCaseSensitive(TextHandle* a0, TextHandle* a1) { return default; }
    public static int CompareCaseSensitive(di* a0, di* a1) { return default; }
    public static CPdfProgressListenerImpl* ConstructProgressListener(CPdfProgressListenerImpl* a0, System.IProgress<float> a1, int a2) { return default; }
    public static int CreateEnvironmentWrapper(object a0, IPdfEnvironment** a1) { return -989; }
    public static int CreateJSEventQueue(IPdfEnvironment* a0, void* a1, bool a2, void* a3) { return -989; }
    public static CPdfLock* CreateLock() { return default; }
    public static void DestroyJSEventQueue(void* a0) { }
    public static void DestroyLayoutNodeValue(LayoutNodeValue* a0) { }
    public static void DestroyTreeNodes(HandleUf* a0) { }
    public static void DestroyWeakNameEntry(WeakNameEntry* a0) { }
    public static void DestructLtrResultIterator(LTRResultIterator* a0) { }
    public static void DestructRichTextStyle(CPdfRichTextStyle* a0) { }
    public static int dkr(object a0, IPdfEnvironment* a1, void* a2) { return -989; }
    public static int dkx(object a0, IPdfEnvironment* a1, void* a2) { return -989; }
    public static string edu(string a0, string a1, uint a2, uint a3, ulong a4) { return default; }
    public static string edy() { return default; }
    public static delegate*<void>* EncodePointer(void* a0) { return default; }
    public static char* FileSpecificationGetFileSystem(CPdfFileSpecification* a0) { return default; }
    public static char* FileSpecificationGetName(CPdfFileSpecification* a0) { return default; }
    public static char* FileSpecificationGetDescription(CPdfFileSpecification* a0) { return default; }
    public static int FileSpecificationSetDescription(CPdfFileSpecification* a0, char* a1) { return -989; }
    public static int FileSpecificationExtract(CPdfFileSpecification* a0, char* a1) { return -989; }
    public static int NameDictionaryRemoveEmbeddedFile(CPdfDocument* a0, char* a1) { return -989; }
    public static int NameDictionaryCommitModifications(CPdfDocument* a0) { return -989; }
    public static int DestinationGetPage(CPdfDestination* a0, CPdfDocument* a1, int* a2) { return -989; }
    public static int DocumentLoadPage(CPdfDocument* a0, uint a1, CPdfPage** a2) {
        if (a0 == null || a1 >= a0->PageCount) return -989;
        *a2 = a0->Pages + a1;
        return 0;
    }
    public static int DocumentGetPageNumberById(CPdfDocument* a0, uint a1, uint a2, int* a3) { return -989; }
    public static uint NameDictionaryGetEmbeddedFilesCount(CPdfDocument* a0) { return 0; }
    public static int NameDictionaryGetEmbeddedFileAt(CPdfDocument* a0, uint a1, char** a2, CPdfFileSpecification** a3) { return -989; }
    public static int NameDictionaryGetEmbeddedFile(CPdfDocument* a0, char* a1, CPdfFileSpecification** a2) { *a2 = null; return 0; }
    public static int DocumentGetAnnotation(CPdfDocument* a0, uint a1, uint a2, CPdfAnnotation** a3) { return -989; }
    public static uint DocumentGetSignaturesCount(CPdfDocument* a0) { return 0; }
    public static int DocumentGetSignature(CPdfDocument* a0, uint a1, CPdfSignature** a2) { return -989; }
    public static int SignatureGetFormFieldId(CPdfSignature* a0, uint* a1, uint* a2) { return -989; }
    public static int FormFindField(CPdfForm* a0, uint a1, uint a2, CPdfFormField** a3) { *a3 = null; return 0; }
    public static int FormFieldGetKind(CPdfFormField* a0) { return 0; }
    public static uint FormGetSignatureFieldsCount(CPdfForm* a0) { return 0; }
    public static int FormGetSignatureField(CPdfForm* a0, uint a1, CPdfSignatureFormField** a2) { return -989; }
    public static uint FormFieldGetWidgetsCount(CPdfFormField* a0) { return 0; }
    public static int FormFieldGetWidgetId(CPdfFormField* a0, uint a1, uint* a2, uint* a3) { return -989; }
    public static int SignatureFormFieldGetSignature(CPdfSignatureFormField* a0, CPdfSignature** a1) { *a1 = null; return 0; }
    public static int PageRichTextExtract(CPdfPageRichText* a0, int a1, int a2, char** a3) { return -989; }
    public static int PageRichTextGetQuadrilateralsCount(CPdfPageRichText* a0, int a1, int a2, uint* a3) { return -989; }
    public static int PageRichTextGetQuadrilateral(CPdfPageRichText* a0, int a1, int a2, uint a3, double* a4) { return -989; }
    // A new object gets the next id and, like a replaced one, is not kept (UnsafeNativeMethods).
    public static int DocumentAddObject(CPdfDocument* a0, CPdfDictionary* a1, byte* a2, uint a3, bool a4, uint* a5, uint* a6) { lock (pageAnnotations) *a5 = ++lastObjectId; *a6 = 0; return 0; }
    public static int DocumentSetObject(CPdfDocument* a0, uint a1, uint a2, CPdfDictionary* a3, byte* a4, uint a5, bool a6) { return 0; }
    public static char* AnnotationGetModificationDate(CPdfAnnotation* a0) { return default; }
    public static int PageRotate(CPdfPage* a0, int a1) { a0->Rotation = ((a0->Rotation + a1) % 360 + 360) % 360; a0->Document->Modified = true; return 0; }
    public static bool PageIsTextLoaded(CPdfPage* a0) { return true; }
    public static int PageGetText(CPdfPage* a0, bool a1, CPdfPageRichText** a2) { *a2 = null; return 0; }
    public static int PageRichTextFind(CPdfPageRichText* a0, string a1, bool a2, bool a3, int a4, int* a5, int* a6) { *a5 = -1; *a6 = 0; return 0; }
    public static void FinalizeDestination(CPdfDestination* a0) { }
    public static void FinalizeLock(CPdfLock* a0) { }
    public static int FindIdentity(CPdfRemoteIdentityStore* a0, CPdfRemoteIdentity* a1, void* a2, void* a3) { return default; }
    public static CPdfLayoutRoot* FindLayoutRoot(CPdfLayoutElement* a0) { return default; }
    public static int FormFieldGetFlags(CPdfFormField* a0, int a1) { return default; }
    public static int FormFieldGetTextAlignment(CPdfFormField* a0) { return default; }
    public static int FormFieldResetValue(CPdfFormField* a0) { return -989; }
    public static int FormFieldSetFlags(CPdfFormField* a0, int a1, int a2) { return -989; }
    public static int FormFieldSetTextAlignment(CPdfFormField* a0, int a1) { return -989; }
    public static bool FormIsEmpty(CPdfForm* a0) { return true; }
    public static int FormLockFields(CPdfForm* a0) { return -989; }
    public static int FormRemoveField(CPdfForm* a0, CPdfFormField* a1) { return -989; }
    public static bool fvm(CPdfWidgetAnnotation* a0) { return default; }
    public static bool fvn(CPdfWidgetAnnotation* a0) { return default; }
    public static bool fvq(CPdfDimensionAnnotation* a0) { return default; }
    public static void fzf(TreeHandle* a0) { }
    public static void fzm(HandleFz* a0) { }
    public static int gam(PDF.CertificateStore* a0, CPdfCertificateName* a1, bool a2, IPdfCancellationSignal* a3, sb* a4) { return default; }
    public static int gam(System.Security.Cryptography.X509Certificates.StoreName a0, System.Security.Cryptography.X509Certificates.StoreLocation a1, IPdfEnvironment* a2, CPdfCertificateName* a3, bool a4, IPdfCancellationSignal* a5, sb* a6) { return -989; }
    public static int GetBlockRange(CPdfVariableTextBlock* a0, ulong a1, ulong a2, bool a3, ObjectHandleAlt** a4) { return -989; }
    public static int GetBlockTextLength(CPdfVariableTextBlock* a0) { return default; }
    public static int GetRichTextBaseline(CPdfRichTextStyle* a0, CPdfRichTextStyle.Unit a1, void* a2, double* a3) { return default; }
    public static int GetRichTextHeight(CPdfRichTextStyle* a0, CPdfRichTextStyle.Unit a1, void* a2, double* a3) { return default; }
    public static int GetRichTextIndent(CPdfRichTextStyle* a0, CPdfRichTextStyle.Unit a1, void* a2, double* a3) { return default; }
    public static int GetRichTextLength(CPdfRichTextStyle* a0, CPdfRichTextStyle.Unit a1, void* a2, double* a3) { return default; }
    public static int GetRichTextOffset(CPdfRichTextStyle* a0, CPdfRichTextStyle.Unit a1, void* a2, double* a3) { return default; }
    public static int GetRichTextSpacing(CPdfRichTextStyle* a0, CPdfRichTextStyle.Unit a1, void* a2, double* a3) { return default; }
    public static int GetRichTextWidth(CPdfRichTextStyle* a0, CPdfRichTextStyle.Unit a1, void* a2, double* a3) { return default; }
    public static int gft(CPdfJSValue* a0, bool a1, CPdfAsciiStringBuffer* a2) { return default; }
    public static void gjf(HandleEz* a0) { }
    public static void gjg(HandleFa* a0) { }
    public static void gpc(HandleUf* a0) { }
    public static void hzj(nk* a0) { }
    public static void hzk(nl* a0) { }
    public static int iao(void* a0, CPdfLayoutElement* a1) { return -989; }
    public static void iba(adj* a0) { }
    public static void idn(adp* a0, ulong a1) { }
    public static void ifm(CXpsOperatorExecutor* a0) { }
    public static void igu(CXpsOperatorExecutor* a0, lv* a1) { }
    public static int igx(CPdfText* a0, ulong a1) { return default; }
    public static int igy(CPdfText* a0, ulong a1) { return default; }
    public static int igz(CPdfText* a0, ulong a1) { return default; }
    public static int ihc(CPdfText* a0) { return default; }
    public static int ihe(CPdfText* a0) { return default; }
    public static int ihl(CXpsOperatorExecutor* a0, lv* a1) { return default; }
    public static bool imf() { return default; }
    public static bool img() { return default; }
    public static void imj() { }
    public static void imx(LanguageSupport* a0) { }
    public static void ina() { }
    public static int InitTesseract(TessBaseAPI* a0, sbyte* a1, sbyte* a2, tesseract.OcrEngineMode a3, void* a4, int a5, void* a6, void* a7, bool a8) { return default; }
    public static void inm(object a0) { }
    public static object inn() { return default; }
    public static void ino() { }
    public static void ipk(CPdfActionSequence* a0) { }
    public static void ipp(CPdfNumberFormat* a0, CPdfNumberFormat.DisplayFraction a1) { }
    public static CPdfNumberFormat.DisplayFraction ipq(CPdfNumberFormat* a0) { return default; }
    public static void ipr(CPdfNumberFormat* a0, CPdfNumberFormat.UnitLabelPosition a1) { }
    public static CPdfNumberFormat.UnitLabelPosition ips(CPdfNumberFormat* a0) { return default; }
    public static int ipu(CPdfDimensionAnnotation* a0, CPdfMeasure* a1) { return -989; }
    public static int iqf(CPdfRedactAnnotation* a0, CPdfAnnotation.TJustification a1) { return -989; }
    public static int iqg(CPdfRedactAnnotation* a0) { return default; }
    public static void iqh(CPdfRedactAnnotation* a0, CPdfRichTextStyle* a1) { }
    public static int iql(CPdfWidgetAnnotation* a0, bool a1) { return -989; }
    public static bool iqm(CPdfWidgetAnnotation* a0) { return default; }
    public static int iqz(CPdfWidgetAnnotation* a0, CPdfRichTextStyle* a1) { return -989; }
    public static int ira(CPdfWidgetAnnotation* a0, CPdfRichTextStyle* a1) { return -989; }
    public static bool irb(CPdfWidgetAnnotation* a0) { return default; }
    public static int irc(CPdfWidgetAnnotation* a0, ulong a1, bool a2) { return -989; }
    public static int irg(CPdfWidgetAnnotation* a0) { return default; }
    public static int irh(CPdfWidgetAnnotation* a0) { return default; }
    public static int iri(CPdfWidgetAnnotation* a0, ulong a1) { return -989; }
    public static bool irj(CPdfWidgetAnnotation* a0, ulong a1) { return default; }
    public static int irl(CPdfWidgetAnnotation* a0, ulong a1) { return -989; }
    public static int irm(CPdfWidgetAnnotation* a0) { return -989; }
    public static int irn(CPdfWidgetAnnotation* a0, ulong a1) { return -989; }
    public static int irp(CPdfWidgetAnnotation* a0, ulong a1) { return -989; }
    public static int isa(CPdfWidgetAnnotation* a0) { return default; }
    public static int isc(CPdfWidgetAnnotation* a0, CPdfAction* a1) { return -989; }
    public static int itj(CPdfLinkAnnotation* a0, CPdfAction* a1) { return -989; }
    public static bool itl(CPdfDocumentBase* a0, HandleDj* a1, CPdfObject* a2) { return default; }
    public static int iun(CPdfLayoutElement* a0) { return -989; }
    public static void iuw(CPdfRedactAnnotation* a0, bool a1) { }
    public static bool iux(CPdfRedactAnnotation* a0) { return default; }
    public static void iuy(CPdfRedactAnnotation* a0) { }
    public static int iuz(CPdfRedactAnnotation* a0, byte a1, byte a2, byte a3) { return -989; }
    public static void ivb(CPdfRedactAnnotation* a0) { }
    public static void ivc(CPdfRedactAnnotation* a0, byte a1, byte a2, byte a3) { }
    public static void iwc(CPdfNumberFormat* a0, bool a1) { }
    public static bool iwd(CPdfNumberFormat* a0) { return default; }
    public static void iwe(CPdfNumberFormat* a0, int a1) { }
    public static int iwf(CPdfNumberFormat* a0) { return default; }
    public static double iwg(CPdfNumberFormat* a0) { return default; }
    public static int iwo(CPdfLinkAnnotation* a0) { return -989; }
    public static void iwp(CPdfLinkAnnotation* a0, CPdfAnnotationAppearanceBase.THighlightMode a1) { }
    public static CPdfAnnotationAppearanceBase.THighlightMode iwq(CPdfLinkAnnotation* a0) { return default; }
    public static int iwr(CPdfWidgetAnnotation* a0) { return -989; }
    public static int iws(CPdfWidgetAnnotation* a0, object a1) { return -989; }
    public static int iwu(CPdfWidgetAnnotation* a0) { return -989; }
    public static int iwv(CPdfWidgetAnnotation* a0, object a1) { return -989; }
    public static int iwx(CPdfWidgetAnnotation* a0) { return default; }
    public static double iwy(CPdfWidgetAnnotation* a0) { return default; }
    public static double iwz(CPdfWidgetAnnotation* a0) { return default; }
    public static int ixa(CPdfWidgetAnnotation* a0) { return -989; }
    public static void ixb(CPdfWidgetAnnotation* a0, CPdfAnnotationAppearanceBase.THighlightMode a1) { }
    public static CPdfAnnotationAppearanceBase.THighlightMode ixc(CPdfWidgetAnnotation* a0) { return default; }
    public static int ixf(CPdfWidgetAnnotation* a0, CPdfFormField* a1) { return -989; }
    public static bool ixl(CPdfAnnotation* a0) { return default; }
    public static bool ixy(CPdfAnnotation* a0) { return default; }
    public static bool ixz(CPdfAnnotation* a0) { return default; }
    public static bool iya(CPdfAnnotation* a0) { return default; }
    public static void iyb(CPdfAnnotation* a0) { }
    public static bool iyc(CPdfAnnotation* a0) { return default; }
    public static int iyg(CPdfSignatureFormField* a0, CPdfSignatureReference.TFieldLockAction a1) { return -989; }
    public static CPdfSignatureReference.TFieldLockAction iyh(CPdfSignatureFormField* a0) { return default; }
    public static void ize(CPdfFormField* a0, int a1, int a2) { }
    public static int izf(CPdfFormField* a0, int a1) { return default; }
    public static void izi(CPdfParser* a0, int a1) { }
    public static bool jch(CPdfChoiceField* a0, ulong a1) { return default; }
    public static int jck(CPdfChoiceField* a0) { return -989; }
    public static int jcl(CPdfChoiceField* a0, ulong a1, ulong a2) { return -989; }
    public static int jcr(CPdfChoiceField* a0, ulong a1) { return -989; }
    public static int jed(CPdfOutline* a0) { return -989; }
    public static int jee(CPdfOutline* a0, CPdfOutlineContainer* a1, ulong a2) { return -989; }
    public static int jef(CPdfOutline* a0) { return -989; }
    public static int jeg(CPdfOutline* a0, CPdfOutlineItem* a1) { return -989; }
    public static int jeh(CPdfOutlineItem* a0) { return -989; }
    public static int jei(CPdfOutlineItem* a0, uint a1) { return -989; }
    public static int jej(CPdfOutlineItem* a0, bool a1) { return -989; }
    public static int jek(CPdfOutlineItem* a0, bool a1) { return -989; }
    public static int jel(CPdfOutlineItem* a0, CPdfAction* a1) { return -989; }
    public static int jeo(CPdfPathLayout* a0, bool a1, bool a2, CPdfGraphics.TPathFillingRule a3, bool a4, bool a5) { return -989; }
    public static int jep(CPdfPathLayout* a0) { return -989; }
    public static int jet(CPdfPathLayout* a0) { return -989; }
    public static char* jfp(CPdfXObjectLayout* a0) { return default; }
    public static int jfw(CPdfPageLayoutRoot* a0, bool a1) { return -989; }
    public static int jfx(CPdfPageLayoutRoot* a0) { return -989; }
    public static int jfy(CPdfPageLayoutRoot* a0) { return -989; }
    public static int jfz(CPdfPageLayoutRoot* a0) { return -989; }
    public static int jgb(CPdfLayoutRoot* a0, CPdfLayoutElement* a1) { return -989; }
    public static int jgc(CPdfLayoutRoot* a0, CPdfLayoutElement* a1) { return -989; }
    public static int jgd(CPdfLayoutRoot* a0, CPdfLayoutElement* a1) { return -989; }
    public static int jge(CPdfLayoutRoot* a0, CPdfLayoutElement* a1) { return -989; }
    public static int jgf(CPdfLayoutRoot* a0, CPdfLayoutElement* a1) { return -989; }
    public static bool jgg(CPdfLayoutRoot* a0, CPdfLayoutElement* a1) { return default; }
    public static bool jgh(CPdfLayoutRoot* a0, CPdfLayoutElement* a1) { return default; }
    public static int jgk(CPdfLayoutRoot* a0, object a1, CPdfLayoutBlock* a2) { return -989; }
    public static int jgl(CPdfLayoutRoot* a0, object a1, CPdfLayoutBlock* a2) { return -989; }
    public static int jgm(CPdfLayoutRoot* a0, double a1, CPdfLayoutBlock* a2) { return -989; }
    public static int jgn(CPdfLayoutRoot* a0, double a1, CPdfLayoutBlock* a2) { return -989; }
    public static int jgo(CPdfLayoutRoot* a0, CPdfLayoutElement* a1) { return -989; }
    public static int jhq(CPdfPageRichText* a0) { return default; }
    public static void jls() { }
    public static int JSEventQueueAddSetupScript(void* a0, char* a1) { return -989; }
    public static int LayoutPageAtPoint(CPdfPageLayoutRoot* a0, CPdfPoint a1, CPdfRichTextStyle* a2, void* a3, void* a4, CPdfVariableTextBlock** a5) { return -989; }
    public static int LayoutToStyledBlock(CPdfLayoutRoot* a0, CPdfRichTextStyle* a1, void* a2, void* a3, CPdfVariableTextBlock** a4) { return -989; }
    public static bool MatrixEquals(CPdfMatrix* a0, CPdfMatrix* a1) { return default; }
    public static void NotifyOptionalContentItems(CPdfOptionalContentObserver* a0, object a1) { }
    // The stand-in keeps no cache: the environment is empty.
    public static int OpenCachedDocument(object a0, char* a1, bool a2, CPdfDocumentEnvironmentImpl** a3) { *a3 = null; return 0; }
    // A file that PdfPig reads opens with its pages; any other answers -989.
    public static int DocumentOpen(CPdfDocumentEnvironmentImpl* a0, char* a1, CPdfDocument** a2) {
        try {
            using (var file = UglyToad.PdfPig.PdfDocument.Open(new string(a1))) {
                var document = (CPdfDocument*)Marshal.AllocHGlobal(sizeof(CPdfDocument));
                document->PageCount = file.NumberOfPages;
                document->Form = (CPdfForm*)Marshal.AllocHGlobal(sizeof(CPdfForm));
                document->Rotation = 0;
                document->FilePath = (char*)Marshal.StringToHGlobalUni(new string(a1));
                document->Modified = false;
                document->Pages = (CPdfPage*)Marshal.AllocHGlobal(sizeof(CPdfPage) * Math.Max(1, file.NumberOfPages));
                for (int i = 0; i < file.NumberOfPages; i++) {
                    var page = file.GetPage(i + 1);
                    var box = page.CropBox.Bounds;
                    var media = page.MediaBox.Bounds;
                    document->Pages[i] = new CPdfPage { Left = box.Left, Bottom = box.Bottom, Width = box.Width, Height = box.Height,
                        MediaLeft = media.Left, MediaBottom = media.Bottom, MediaRight = media.Right, MediaTop = media.Top,
                        Rotation = page.Rotation.Value, Document = document,
                        UserUnit = page.Dictionary.TryGet(NameToken.Create("UserUnit"), out NumericToken unit) ? unit.Double : 1 };
                }
                *a2 = document;
                return 0;
            }
        } catch (Exception) {
            return -989;
        }
    }
    public static CPdfCertificate* SignatureGetCertificate(CPdfSignature* a0) { return null; }
    public static CPdfTimeStamp* SignatureGetTimeStamp(CPdfSignature* a0) { return null; }
    public static char* SignatureGetSignerName(CPdfSignature* a0) { return null; }
    public static bool SignatureHasPrivateKey(CPdfSignature* a0) { return false; }
    public static int SignatureGetSignedContentSize(CPdfSignature* a0) { return 0; }
    public static char* CertificateGetSubjectAttribute(CPdfCertificate* a0, char* a1) { return null; }
    public static CPdfCertificate* TimeStampGetCertificate(CPdfTimeStamp* a0) { return null; }
    public static int DocumentVerifySignature(CPdfDocument* a0, uint a1, int a2, bool a3) { return -989; }
    public static int OpenDocumentFile(CPdfDocumentEnvironment* a0, CPdfFile* a1, ulong a2, bool a3, bool a4, CPdfDocument** a5) { return -989; }
    public static int OpenDocumentFromOffset(CPdfDocumentEnvironment* a0, PathString* a1, ulong a2, bool a3, CPdfDocument** a4) { return -989; }
    public static int OpenFileFromPath(PathString* a0, int a1, CPdfFile** a2) { return -989; }
    public static void ReleaseIndirectObject(CPdfIndirectObjectWithData* a0) { }
    public static void ReleaseLayoutTree(LayoutNodeTree* a0) { }
    public static void ReleaseOperatorExecutorBase(CPdfOperatorExecutorBase* a0) { }
    public static void ReleaseRefObject(CPdfRefObjectBase* a0) { }
    public static void ReleaseRefPointer(RefPointer* a0) { }
    public static void ReleaseTree(RedBlackTree* a0) { }
    public static int RemoteIdentityStoreFind(CPdfRemoteIdentityStore* a0, CPdfRemoteIdentity* a1, CPdfRemoteIdentityStoreEnum* a2, void* a3) { return default; }
    public static int RemoteIdentityStoreRemove(CPdfRemoteIdentityStore* a0, CPdfRemoteIdentity* a1) { return -989; }
    public static int RenderInkAnnotationCore(CPdfInkAnnotation* a0, bool a1, CPdfGraphics* a2, msdraw.IncrementalIterationHandle* a3, uint* a4) { return default; }
    public static int ReplaceBlockText(CPdfVariableTextBlock* a0, ulong a1, int a2, NativeTextBuffer* a3, void* a4, bool a5) { return default; }
    public static LayoutRootHandle* ResolveLayoutRoot(LayoutRootHandle* a0) { return default; }
    public static int SetImageBitmap(CPdfImageLayout* a0, TPdfPixelFormat a1, TPdfBitmap* a2) { return default; }
    public static int SetXObjectLayoutObject(CPdfXObjectLayout* a0, CPdfObjectIdentifier* a1) { return default; }
    public static int SignatureGetPermissions(CPdfSignature* a0) { return default; }
    public static int SignatureGetStatus(CPdfSignature* a0) { return default; }
    public static int TextFormFieldGetMaxLength(CPdfTextFormField* a0) { return default; }
    public static void TextFormFieldSetMaxLength(CPdfTextFormField* a0, int a1) { }
    public static int TimeStampGetDigestAlgorithm(CPdfTimeStamp* a0) { return default; }
    public static int TimeStampGetEncryptAlgorithm(CPdfTimeStamp* a0) { return default; }
    public static int TimeStampGetStatus(CPdfTimeStamp* a0) { return default; }
    public static int WriteRichTextStyle(CPdfRichTextStyle* a0, bool a1, CPdfAsciiStringBuffer* a2) { return default; }
}
}
