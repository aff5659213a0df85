// Stand-in for the PDF engine's functions that the set-page-size dialog calls through the wrapper
// (083's MediaBoxCalls.cs): the engine is a renderer and is not rebuilt. A page's media box is the one
// that PdfPig read; every other call answers -989 (unsupported), the preview's transform its empty value.
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int PageGetMediaBox(CPdfPage* a0, CPdfRect* a1) {
        var rect = (double*)a1;
        rect[0] = a0->MediaLeft; rect[1] = a0->MediaBottom; rect[2] = a0->MediaRight; rect[3] = a0->MediaTop;
        return 0;
    }
    public static int PageSetMediaBox(CPdfPage* a0, CPdfRect* a1) { return -989; }
    public static int PageLayoutTransformContent(void* a0, CPdfMatrix* a1) { return -989; }
    public static int PageLayoutUpdatePageContents(void* a0) { return -989; }
    public static void PageMakeTransformMappingRectToRect(CPdfPage* a0, CPdfRect* a1, double a2, double a3, double a4, double a5, CPdfMatrix* a6) { }
}
}
