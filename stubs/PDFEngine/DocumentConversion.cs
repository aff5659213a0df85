// Stand-in for the PDF engine's functions that the convert-from-text dialog calls through the
// wrapper (083's DocumentConversionCalls.cs): the engine is not rebuilt. A checked call answers
// -989 (unsupported), a query its empty value.
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int CreateTempDocumentEnvironment(CPdfDocumentEnvironmentImpl* a0, CPdfDocumentEnvironmentImpl** a1) { return -989; }
    public static int PageOpen(CPdfDocument* a0, uint a1, uint a2, CPdfPage** a3) { return -989; }
    public static int VariableTextBlockSetParagraphWidth(CPdfVariableTextBlock* a0, double a1) { return -989; }
    public static bool VariableTextBlockGetWordWrap(CPdfVariableTextBlock* a0) { return false; }
    public static int VariableTextBlockSetWordWrap(CPdfVariableTextBlock* a0, bool a1) { return -989; }
}
}
