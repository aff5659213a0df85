/*
 * Factory contract that takes an existing ICommand and returns another ICommand built from it.
 */
namespace MiraLor.Commands;

using System.Windows.Input;

public interface IEditCommandFactory
{
    ICommand Create(ICommand command);
}
