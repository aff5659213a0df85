// Stand-in for the PDF engine's functions that the wrapper's XPS export and print events call
// (083's XpsCalls.cs): the engine is a renderer and is not rebuilt; each answers -989 (unsupported).
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int PageEncodeXps(CPdfPage* a0, bool a1) { return -989; }
    public static int CreatePrintEvent(CPdfDocument* a0, bool a1, CPdfEvent** a2) { return -989; }
}
}
