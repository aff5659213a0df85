/*
 * Lets callers ask for command availability to be evaluated again.
 */
namespace OfficeSuite.Organizer.Common.Interfaces;

public interface ICommandRequeryRequester
{
    void RaiseCanExecuteChanged();
}
