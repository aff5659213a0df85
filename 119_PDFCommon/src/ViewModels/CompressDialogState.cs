/*
 * The three states of the compress dialog, in order.
 */
namespace PDFCommon.ViewModels
{
    internal enum CompressDialogState
    {
        NotStarted,
        InProgress,
        Finished
    }
}
