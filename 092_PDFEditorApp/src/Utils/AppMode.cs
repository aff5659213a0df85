/*
 * Two application modes with explicit values: free is 0, premium is 1.
 */
namespace PDFEditorApp.Utils
{
    public enum AppMode
    {
        free = 0,
        premium = 1
    }
}
