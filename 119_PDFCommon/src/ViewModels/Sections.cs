/*
 * Which section a page belongs to: a new one or the previous one.
 */
namespace PDFCommon.ViewModels
{
    public enum Sections
    {
        New,
        Previous
    }
}
