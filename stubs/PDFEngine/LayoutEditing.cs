// Stand-in for the PDF engine's functions that the wrapper's layout editing calls (083's
// LayoutEditingCalls.cs: an element's box, undo history, root and CTM, a flip or turn, an image
// element's picture, removing an object): the engine is a renderer and is not rebuilt. A checked
// call answers -989 (unsupported), a query its empty value.
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int LayoutElementGetBoundingBox(CPdfLayoutElement* a0, CPdfRect* a1) { return -989; }
    public static bool LayoutElementCanUndo(CPdfLayoutElement* a0, bool a1) { return false; }
    public static int LayoutElementResetUndoStack(CPdfLayoutElement* a0) { return -989; }
    public static int LayoutElementGetRoot(CPdfLayoutElement* a0, CPdfLayoutRoot** a1) { return -989; }
    public static int LayoutRootCalcCTM(CPdfLayoutRoot* a0, CPdfLayoutElement* a1, CPdfMatrix* a2) { return -989; }
    public static int PageLayoutTransform(void* a0, CPdfLayoutElement* a1, CPdfMatrix* a2) { return -989; }
    public static int ImageLayoutGetId(CPdfImageLayout* a0, uint* a1, uint* a2) { return -989; }
    public static int ImageLayoutSetImage(CPdfImageLayout* a0, uint a1, uint a2) { return -989; }
    public static int ImageLayoutGetSize(CPdfImageLayout* a0, int* a1, int* a2) { return -989; }
    public static int ImageLayoutLoadBitmap(CPdfImageLayout* a0, void* a1) { return -989; }
    public static int DocumentGetMaskId(CPdfDocument* a0, uint a1, uint a2, uint* a3, uint* a4) { return -989; }
    public static int DocumentRemoveObject(CPdfDocument* a0, uint a1, uint a2) { return -989; }
}
}
