// Stand-in for the PDF engine's outline change state, which the wrapper's Outline.IsModified (083's
// OutlineModifiedCalls.cs) reads: the engine is not rebuilt and loads no outline, so none is modified.
namespace PDFEngine {
public unsafe partial class Module1 {
    public static bool OutlineIsModified(CPdfOutline* a0) { return false; }
}
}
