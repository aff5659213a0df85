/*
 * Asynchronous contract that may prompt to pin the given application to the taskbar on close.
 */
using System.Threading.Tasks;
using QuareFen.Constants;

namespace MiraLor.PinToTaskbar;

public interface IPinToTaskbarOnClosePrompter
{
    Task TryPromptOnCloseAsync(ApplicationID applicationId);
}
