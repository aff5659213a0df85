// Stand-in for the PDF engine's functions that free drawing (the ink's paths) and the text selection's
// hit test call through the wrapper (083's InkAnnotation.MoveTo and AddPoint, PageRichText.GetOffset):
// the engine is a renderer and is not rebuilt. They answer -989 (unsupported).
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int InkAnnotationMoveTo(CPdfInkAnnotation* a0, double a1, double a2) { return -989; }
    public static int InkAnnotationAddPoint(CPdfInkAnnotation* a0, double a1, double a2) { return -989; }
    public static int PageRichTextGetOffset(CPdfPageRichText* a0, double a1, double a2, bool a3, int* a4) { return -989; }
}
}
