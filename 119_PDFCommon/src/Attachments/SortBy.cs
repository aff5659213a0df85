/*
 * Lists the keys by which attachments can be sorted.
 */
namespace PDFCommon.Attachments
{
    public enum SortBy
    {
        Name,
        Description,
        ModificationTime,
        Size,
        Location
    }
}
