// Stand-in for the PDF engine's conversion of a PDF file to HTML or plain text, which the wrapper's
// Utils.ConvetToHtml and ConvetToPlainText (083's ConversionCalls.cs) call: the engine is not
// rebuilt, so conversion answers -989 (unsupported).
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int ConvertFileToHtml(char* a0, char* a1) { return -989; }
    public static int ConvertFileToPlainText(char* a0, char* a1) { return -989; }
}
}
