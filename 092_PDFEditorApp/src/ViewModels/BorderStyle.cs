/*
 * Three border styles to choose from: Solid, Underline or None.
 */
namespace PDFEditorApp.ViewModels
{
    public enum BorderStyle
    {
        Solid,
        Underline,
        None
    }
}
