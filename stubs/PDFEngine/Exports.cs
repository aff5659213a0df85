// Stand-in for the PDF engine's function that the split dialog calls through the wrapper (083's
// ExportCalls.cs): the engine is not rebuilt, so it answers -989 (unsupported).
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int DestinationLoad(CPdfDestination* a0, CPdfDocument* a1, CPdfDestination** a2) { return -989; }
}
}
