/*
 * Lets an object ask for commands' can-execute state to be re-evaluated.
 */
namespace OfficeSuite.Mail.Common.Interfaces
{
    public interface ICommandRequeryRequester
    {
        void RaiseCanExecuteChanged();
    }
}
