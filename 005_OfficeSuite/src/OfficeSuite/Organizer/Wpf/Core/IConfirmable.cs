/*
 * Asks for confirmation asynchronously; the task's bool carries the answer.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface IConfirmable
{
    Task<bool> AskForConfirmation();
}
