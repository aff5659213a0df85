// Stand-in for the PDF engine's functions that a signature's appearance calls through the wrapper
// (083's SignatureAppearanceCalls.cs): the engine is a renderer and is not rebuilt. A text block
// holds no text here and a form is never written: a checked call answers -989 (unsupported), a
// query its empty value.
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int VariableTextBlockGetContentLength(CPdfLayoutElement* a0) { return 0; }
    public static int VariableTextBlockGetBoundingBox(CPdfLayoutElement* a0, CPdfRect* a1) { return -989; }
    public static bool VariableTextBlockGetWordBoundaries(CPdfLayoutElement* a0, int a1, int* a2, int* a3) { return false; }
    public static int VariableTextBlockExtract(CPdfLayoutElement* a0, int a1, int a2, char** a3) { return -989; }
    public static int FormLayoutRootAddTextBlock(CPdfFormLayoutRoot* a0, CPdfRichTextStyle* a1, CPdfVariableTextBlock** a2) { return -989; }
    public static int FormLayoutRootTransform(CPdfFormLayoutRoot* a0, CPdfLayoutElement* a1, CPdfMatrix* a2) { return -989; }
    public static int FormLayoutRootCommit(CPdfFormLayoutRoot* a0, uint* a1, uint* a2) { return -989; }
}
}
