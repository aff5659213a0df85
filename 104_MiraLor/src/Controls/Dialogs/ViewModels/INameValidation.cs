/*
 * Checks a proposed new name both for legality and for whether it already exists.
 */
namespace MiraLor.Controls.Dialogs.ViewModels
{
    public interface INameValidation
    {
        bool IsLegal(string newName);

        bool Exist(string newName);
    }
}
