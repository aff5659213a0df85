// Stand-in for the PDF engine's page label editing, which the wrapper's Document.SetPageLabelRange
// (083's PageLabelCalls.cs) calls: the engine is not rebuilt and draws no labels, so a new range
// answers done and is not kept (a page has no label).
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int DocumentSetPageLabelRange(CPdfDocument* a0, uint a1, uint a2, char* a3, int a4, int a5) { return 0; }
}
}
