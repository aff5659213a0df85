/*
 * Two cart actions with explicit values: change is 0, remove is 1.
 */
namespace PDFEditorApp.Utils
{
    public enum CartAction
    {
        change = 0,
        remove = 1,
    }
}
