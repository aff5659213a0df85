// Stand-in for the PDF engine's function that gives a range of pages labels of their own (083's
// PageLabelCalls.cs): the engine is a renderer and is not rebuilt; it answers -989 (unsupported).
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int DocumentSetPageLabelRange(CPdfDocument* a0, uint a1, uint a2, char* a3, int a4, int a5) { return -989; }
}
}
