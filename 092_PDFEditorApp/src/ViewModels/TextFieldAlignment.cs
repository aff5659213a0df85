namespace PDFEditorApp.ViewModels
{
    /// <summary>
    /// How a text field's text is placed in its box, in the order of the field's alignment values
    /// (WidgetEditView.TextAlignment: 0 left, 1 centred, 2 right).
    /// </summary>
    public enum TextFieldAlignment
    {
        Left,
        Center,
        Right
    }
}
