// Stand-in for the PDF engine's function that the crop dialog calls through the wrapper (083's
// CropBoxCalls.cs): the engine is a renderer and is not rebuilt. It answers -989 (unsupported).
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int PageSetCropBox(CPdfPage* a0, CPdfRect* a1) { return -989; }
}
}
