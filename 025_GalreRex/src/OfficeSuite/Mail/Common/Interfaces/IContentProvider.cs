/*
 * Supplies content as a string on demand through GetContent.
 */
namespace OfficeSuite.Mail.Common.Interfaces
{
    public interface IContentProvider
    {
        string GetContent();
    }
}
