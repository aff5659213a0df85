/*
 * Sets the default app for a given file extension.
 */
namespace MiraLor.Utils
{
    public interface IDefaultAppExtensionAssociationService
    {
        void SetDefaultApp(string extension);
    }
}
