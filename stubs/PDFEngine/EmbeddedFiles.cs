// Stand-in for the PDF engine's adding of a document-level embedded file, which the wrapper's
// NameDictionary.AddEmbeddedFile (083's EmbeddedFileAdd.cs) calls: the engine is not rebuilt, so it
// answers -989 (unsupported).
namespace PDFEngine {
public unsafe partial class Module1 {
    public static int NameDictionaryAddEmbeddedFile(CPdfDocument* a0, char* a1, CPdfFileSpecification* a2) { return -989; }
}
}
