// Stand-in for the PDF engine's function that the text selection's hit test calls through the wrapper
// (083's PageRichText.GetOffset): the engine is a renderer and is not rebuilt. It answers -989
// (unsupported); free drawing's paths are in Annotations.cs.
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int PageRichTextGetOffset(CPdfPageRichText* a0, double a1, double a2, bool a3, int* a4) { return -989; }
}
}
