namespace PDFEditorApp.ViewModels
{
    /// <summary>
    /// The border line of a form field or link as the property dialogs offer it (the annotation's
    /// border style); None stands for a style that they do not offer.
    /// </summary>
    public enum LineStyle
    {
        None,
        Solid,
        Dashed,
        Bevelled,
        Inset,
        Underlined
    }
}
