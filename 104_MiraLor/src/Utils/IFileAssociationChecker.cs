/*
 * Reports whether the app is the default program for a file extension.
 */
namespace MiraLor.Utils
{
    public interface IFileAssociationChecker
    {
        bool IsDefaultProgram(string fileExtension);
    }
}
