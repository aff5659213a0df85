/*
 * Choices offered when the user is asked to save.
 */
namespace PDFCommon.DialogServices.Results
{
    public enum SaveAction
    {
        Save,
        SaveAs,
        Cancel
    }
}
