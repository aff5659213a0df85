/*
 * Where inserted pages go relative to the current page or the document.
 */
namespace PDFCommon.ViewModels
{
    public enum PagePositions
    {
        Before,
        After,
        AsFirst,
        AsLast,
        ReplaceCurrent
    }
}
