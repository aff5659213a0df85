// Stand-in for the PDF engine's functions that the go-to actions and destinations call through
// the wrapper (083's DestinationCalls.cs): the engine is not rebuilt; each answers -989 (unsupported).
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int ActionGoToCreateFit(CPdfDocument* a0, uint a1, uint a2, CPdfAction** a3) { return -989; }
    public static int ActionGoToCreateFitH(CPdfDocument* a0, uint a1, uint a2, double a3, CPdfAction** a4) { return -989; }
    public static int DestinationGetZoom(CPdfDestination* a0, double* a1, bool* a2) { return -989; }
}
}
