/*
 * Task-returning counterpart of activation, letting callers await activate and deactivate work.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Common.Interfaces
{
    public interface IAsyncActivatable
    {
        Task ActivateAsync();

        Task DeactivateAsync();
    }
}
