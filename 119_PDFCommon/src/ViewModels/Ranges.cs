/*
 * Which pages an operation covers: all, the selection or a custom set.
 */
namespace PDFCommon.ViewModels
{
    public enum Ranges
    {
        All,
        Selection,
        Custom
    }
}
