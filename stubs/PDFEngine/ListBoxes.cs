// Stand-in for the PDF engine's functions that 065's ListWidget reaches through the wrapper (083's
// ListBoxCalls.cs; its metrics go through TextEditing.cs's PageGetTextBoxMetric): the engine is a renderer
// and is not rebuilt. A list box has no options here: a checked call answers -989 (unsupported), a query
// its empty value.
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int WidgetGetOptionAtPoint(CPdfWidgetAnnotation* a0, double a1, double a2) { return -1; }
    public static int WidgetGetOptionBox(CPdfWidgetAnnotation* a0, int a1, double* a2) { return -989; }
    public static int PageListBoxScrollTo(CPdfPage* a0, CPdfAnnotation* a1, double a2, double a3) { return -989; }
}
}
