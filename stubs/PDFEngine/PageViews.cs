// Stand-in for the PDF engine's functions that the page views call through the wrapper (083's
// PageViewCalls.cs): the engine is a renderer and is not rebuilt. A page has the boxes and rotation
// that DocumentOpen read, draws blank (white) and has no content (its annotations are in
// Annotations.cs): a checked call answers -989 (unsupported), a query its empty value.
namespace PDFEngine {
public unsafe partial class Module1 {
    public static bool PageGetDrawForegroundContents(CPdfPage* a0) { return false; }
    // Maps the page's crop box, turned by the rotation that it is shown in, onto the a3 x a4 rectangle at (a1, a2),
    // Y down: a5 is the matrix (a, b, c, d, e, f) of x' = a x + c y + e, y' = b x + d y + f.
    public static void PageMakeTransformMappingContentToRect(CPdfPage* a0, double a1, double a2, double a3, double a4, CPdfMatrix* a5) {
        int rotation = a0->ShownRotation;
        double sx = a3 / PageGetContentWidth(a0), sy = a4 / PageGetContentHeight(a0), l = a0->Left, b = a0->Bottom, w = a0->Width, h = a0->Height;
        double[] m = rotation == 90 ? new[] { 0, sy, sx, 0, a1 - b * sx, a2 - l * sy }
            : rotation == 180 ? new[] { -sx, 0, 0, sy, a1 + (l + w) * sx, a2 - b * sy }
            : rotation == 270 ? new[] { 0, -sy, -sx, 0, a1 + (b + h) * sx, a2 + (l + w) * sy }
            : new[] { sx, 0, 0, -sy, a1 - l * sx, a2 + (b + h) * sy };
        for (int i = 0; i < 6; i++) ((double*)a5)[i] = m[i];
    }
    public static int PageCopyAnnotation(CPdfPage* a0, CPdfAnnotation* a1, byte** a2, int* a3) { return -989; }
    public static int PagePasteAnnotation(CPdfPage* a0, byte* a1, int a2, double a3, double a4, CPdfAnnotation** a5) { return -989; }
    public static int PageAddWidget(CPdfPage* a0, CPdfFormField* a1, double a2, double a3, double a4, double a5, CPdfAnnotation** a6) { return -989; }
    public static int PageGetLayout(CPdfPage* a0, bool a1, void** a2) { return -989; }
    public static int PageLoadBitmap(CPdfPage* a0, CPdfMatrix* a1, TPdfBitmap* a2, int a3) {
        for (long i = 0; i < 4L * a2->Width * a2->Height; i++) a2->Pixels[i] = 0xFF;
        return 0;
    }
    public static TPdfBitmap* CreateBitmap(int a0, int a1, void* a2) {
        var bitmap = (TPdfBitmap*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(TPdfBitmap));
        *bitmap = new TPdfBitmap { Width = a0, Height = a1, Pixels = (byte*)a2 };
        return bitmap;
    }
    public static bool AnnotationGetModified(CPdfAnnotation* a0) { return false; }
    public static int AnnotationLoadPieceInfo(CPdfAnnotation* a0, char* a1, CPdfDictionary** a2) { return -989; }
    public static void MarkupAnnotationGetPopup(CPdfAnnotation* a0, uint* a1, uint* a2) { }
    public static CPdfDictionary* DictionaryGetDictionaryValue(CPdfDictionary* a0, char* a1) { return null; }
    public static char* DictionaryGetNameValue(CPdfDictionary* a0, char* a1) { return null; }
}
}
namespace PDFEngine {
public unsafe partial class Module1 {
    public static CPdfFormField* WidgetAnnotationGetField(CPdfWidgetAnnotation* a0) { return null; }
    public static CPdfAction* LinkAnnotationGetAction(CPdfLinkAnnotation* a0) { return null; }
    public static void DocumentGetAnnotationIconSize(CPdfDocument* a0, char* a1, char* a2, int a3, int a4, int* a5, int* a6) { }
    public static int DocumentDrawAnnotationIcon(CPdfDocument* a0, char* a1, char* a2, byte a3, byte a4, byte a5, TPdfBitmap* a6) { return -989; }
    public static int DocumentGetAnnotationIconNamesCount(CPdfDocument* a0, char* a1) { return 0; }
    public static char* DocumentGetAnnotationIconName(CPdfDocument* a0, char* a1, int a2) { return null; }
    public static int PageGetRotation(CPdfPage* a0) { return a0->Rotation; }
    public static double PageGetContentWidth(CPdfPage* a0) { return a0->ShownRotation % 180 == 0 ? a0->Width : a0->Height; }
    public static double PageGetContentHeight(CPdfPage* a0) { return a0->ShownRotation % 180 == 0 ? a0->Height : a0->Width; }
    public static double PageGetUserUnit(CPdfPage* a0) { return a0->UserUnit; }
    public static bool PageIsSimpleScan(CPdfPage* a0) { return false; }
    public static int PageGetCropBox(CPdfPage* a0, CPdfRect* a1) {
        var rect = (double*)a1;
        rect[0] = a0->Left; rect[1] = a0->Bottom; rect[2] = a0->Left + a0->Width; rect[3] = a0->Bottom + a0->Height;
        return 0;
    }
    public static int FormContentLayoutCreate(CPdfDocument* a0, CPdfLayoutRoot** a1) { return -989; }
    public static int FormContentLayoutSetBoundingBox(CPdfLayoutElement* a0, CPdfRect* a1) { return -989; }
    public static int FormContentLayoutAddImage(CPdfLayoutElement* a0, uint a1, uint a2, CPdfImageLayout** a3) { return -989; }
    public static int FormContentLayoutTransform(CPdfLayoutElement* a0, CPdfLayoutElement* a1, CPdfMatrix* a2) { return -989; }
    public static int DocumentInsertPage(CPdfDocument* a0, int a1, CPdfLayoutElement* a2, bool a3) { return -989; }
    public static char* ActionURIGetURI(CPdfAction* a0) { return null; }
    public static int ActionURICreate(CPdfDocument* a0, char* a1, bool a2, CPdfAction** a3) { return -989; }
    public static int ActionGoToCreateXYZ(CPdfDocument* a0, uint a1, uint a2, double a3, double a4, double a5, bool a6, CPdfAction** a7) { return -989; }
}
}
namespace PDFEngine {
public unsafe partial class Module1 {
    public static char* DimensionAnnotationGetDimension(CPdfAnnotation* a0) { return null; }
    public static bool RedactAnnotationGetColor(CPdfAnnotation* a0, bool a1, byte* a2, byte* a3, byte* a4) { return false; }
    public static char* RedactAnnotationGetOverlayText(CPdfAnnotation* a0) { return null; }
    public static int RedactAnnotationSetOverlayText(CPdfAnnotation* a0, char* a1) { return -989; }
    public static int RedactAnnotationGetDefaultStyle(CPdfAnnotation* a0, CPdfRichTextStyle* a1) { return -989; }
    public static char* FormFieldGetAlternateName(CPdfFormField* a0) { return null; }
    public static int FormFieldSetAlternateName(CPdfFormField* a0, char* a1) { return -989; }
    public static int CreateMouseEvent(CPdfWidgetAnnotation* a0, bool a1, CPdfEvent** a2) { return -989; }
}
}
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int FormLayoutRootCreate(CPdfDocument* a0, CPdfFormLayoutRoot** a1) { return -989; }
    public static int FormLayoutRootSetMatrix(CPdfFormLayoutRoot* a0, CPdfMatrix* a1) { return -989; }
    public static int FormLayoutRootSetBoundingBox(CPdfFormLayoutRoot* a0, CPdfRect* a1) { return -989; }
    public static int FormLayoutRootGetBoundingBox(CPdfFormLayoutRoot* a0, CPdfRect* a1) { return -989; }
}
}
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int DocumentEmbedFile(CPdfDocument* a0, char* a1, CPdfFileSpecification** a2) { return -989; }
}
}
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int FormFindFieldByName(CPdfForm* a0, char* a1, CPdfFormField** a2) { *a2 = null; return 0; }
    public static int FormMoveField(CPdfForm* a0, CPdfFormField* a1, char* a2) { return -989; }
    public static char* FormFieldGetFullName(CPdfFormField* a0) { return null; }
    public static int WidgetAnnotationGetKind(CPdfWidgetAnnotation* a0) { return 0; }
    public static bool WidgetAnnotationGetBackgroundColor(CPdfWidgetAnnotation* a0, uint* a1) { *a1 = 0; return false; }
    public static bool WidgetAnnotationGetBorderColor(CPdfWidgetAnnotation* a0, uint* a1) { *a1 = 0; return false; }
    public static char* WidgetAnnotationGetAppearanceStateOn(CPdfWidgetAnnotation* a0) { return null; }
    public static int WidgetAnnotationSetAppearanceStateOn(CPdfWidgetAnnotation* a0, char* a1) { return -989; }
    public static char* WidgetAnnotationGetNormalCaption(CPdfWidgetAnnotation* a0) { return null; }
    public static int WidgetAnnotationSetNormalCaption(CPdfWidgetAnnotation* a0, char* a1) { return -989; }
    public static int WidgetAnnotationSetPushButtonIcon(CPdfWidgetAnnotation* a0, uint a1, uint a2) { return -989; }
    public static int WidgetAnnotationGetContentRotation(CPdfWidgetAnnotation* a0) { return 0; }
    public static int WidgetAnnotationSetContentRotation(CPdfWidgetAnnotation* a0, int a1) { return -989; }
    public static CPdfAction* WidgetAnnotationGetAction(CPdfWidgetAnnotation* a0) { return null; }
    public static int PageGetAnnotationRotation(CPdfPage* a0, CPdfAnnotation* a1) { return 0; }
}
}
namespace PDFEngine {
public unsafe partial class Module1 {
    // The stand-in tells no one of a change of its pages (the wrapper's PagesRemoved): removing pages answers done and keeps them.
    public static int DocumentRemovePages(CPdfDocument* a0, uint a1, uint a2) { a0->Modified = true; return 0; }
    public static int DocumentLoadSecurityHandler(CPdfDocument* a0, CPdfSecurityHandler** a1) { *a1 = null; return 0; }
    public static bool SecurityHandlerIsStandard(CPdfSecurityHandler* a0) { return false; }
    public static char* StandardSecurityHandlerGetUserPassword(CPdfSecurityHandler* a0) { return null; }
    public static char* StandardSecurityHandlerGetOwnerPassword(CPdfSecurityHandler* a0) { return null; }
    public static bool StandardSecurityHandlerGetEncryptMetadata(CPdfSecurityHandler* a0) { return false; }
    public static int StandardSecurityHandlerGetCryptMethod(CPdfSecurityHandler* a0) { return 0; }
    public static int StandardSecurityHandlerGetPermissions(CPdfSecurityHandler* a0) { return 0; }
    public static int OptionalContentSaveChanges(CPdfOptionalContent* a0) { return -989; }
}
}
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int OutlineInsertItem(CPdfOutline* a0, CPdfOutlineContainer* a1, ulong a2, char* a3, CPdfAction* a4, bool a5, bool a6, uint a7) { return -989; }
}
}
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int PageRichTextGetCaretPosition(CPdfPageRichText* a0, int a1, bool a2, double* a3) { return -989; }
    public static bool PageRichTextGetWordBoundaries(CPdfPageRichText* a0, int a1, int* a2, int* a3) { return false; }
    public static bool PageRichTextGetParagraphBoundaries(CPdfPageRichText* a0, int a1, int* a2, int* a3) { return false; }
}
}
