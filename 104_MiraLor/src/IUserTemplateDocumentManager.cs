/*
 * Decides from a file name whether it is a user template document.
 */
namespace MiraLor
{
    public interface IUserTemplateDocumentManager
    {
        bool IsUserTemplateDocument(string fileName);
    }
}
