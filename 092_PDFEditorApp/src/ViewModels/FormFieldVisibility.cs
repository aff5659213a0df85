namespace PDFEditorApp.ViewModels
{
    /// <summary>
    /// Whether a form field shows on screen and in print (its widget's Hidden, NoView and Print flags).
    /// </summary>
    public enum FormFieldVisibility
    {
        Visible,
        Hidden,
        VisibleButDoesntPrint,
        HiddenButPrintable
    }
}
