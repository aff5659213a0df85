// Stand-in for the PDF engine's functions that the wrapper's text editing calls (083's
// TextEditingCalls.cs: the text of a free text annotation or a text field's widget, edited in
// place): the engine is a renderer and is not rebuilt. An annotation's text is its contents, which
// replacing and extracting edit and read (Annotations.cs, with a free text's intent, style and
// origin); the text's layout is not kept: a checked call answers -989 (unsupported), a query its
// empty value.
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int AnnotationTextGetCaretPosition(CPdfAnnotation* a0, int a1, bool a2, double* a3) { return -989; }
    public static int AnnotationTextGetBoxesCount(CPdfAnnotation* a0, int a1, int a2, uint* a3) { return -989; }
    public static int AnnotationTextGetBox(CPdfAnnotation* a0, int a1, int a2, uint a3, double* a4) { return -989; }
    public static bool AnnotationTextGetContentOffset(CPdfAnnotation* a0, double a1, double a2, bool a3, int* a4, bool* a5) { return false; }
    public static int AnnotationTextGetLineOffset(CPdfAnnotation* a0, double a1, double a2, int a3, int* a4, bool* a5) { return -989; }
    public static int AnnotationTextGetLineNumber(CPdfAnnotation* a0, int a1, bool a2) { return 0; }
    public static int AnnotationTextGetLineLength(CPdfAnnotation* a0, int a1) { return 0; }
    public static int AnnotationTextGetLineStart(CPdfAnnotation* a0, int a1) { return 0; }
    public static bool AnnotationTextGetBoundaries(CPdfAnnotation* a0, int a1, bool a2, int* a3, int* a4) { return false; }
    public static int AnnotationTextReplaceRich(CPdfAnnotation* a0, int a1, int a2, ObjectHandleAlt* a3, int a4, int* a5) { return -989; }
    public static bool AnnotationTextCanUndo(CPdfAnnotation* a0, bool a1) { return false; }
    public static int AnnotationTextUndo(CPdfAnnotation* a0, bool a1, int* a2, int* a3) { return -989; }
    public static int PageGetAnnotationTransform(CPdfPage* a0, CPdfAnnotation* a1, CPdfMatrix* a2) { return -989; }
    public static int PageGetTextBoxMetric(CPdfPage* a0, CPdfAnnotation* a1, int a2, double* a3) { return -989; }
    public static int PageTextBoxScrollTo(CPdfPage* a0, CPdfAnnotation* a1, double a2, double a3) { return -989; }
    public static int PageGetWidgetContentRotation(CPdfPage* a0, CPdfAnnotation* a1) { return 0; }
    public static int RichTextElementFromHtml(char* a0, ObjectHandleAlt** a1) { return -989; }
}
}
