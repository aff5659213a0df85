// Stand-in for the PDF engine's text recognition, which the wrapper's Document.RecognizeText (083's
// RecognitionCalls.cs) calls a page at a time: the engine is not rebuilt, so recognition answers -989
// (unsupported).
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int DocumentRecognizePageText(CPdfDocument* a0, uint a1, uint a2, char* a3) { return -989; }
}
}
