// Stand-in for the PDF engine's making of a new, empty document, which the wrapper's Document.Create
// (083's DocumentCreate.cs) calls: the engine is not rebuilt, so it answers -989 (unsupported).
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int DocumentCreate(CPdfDocumentEnvironmentImpl* a0, CPdfDocument** a1) { return -989; }
}
}
