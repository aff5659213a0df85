/*
 * Remote-store connector for local-only mail: activating and deactivating do nothing, and the
 * async forms return an already completed task.
 */
namespace OfficeSuite.Mail.Core.Local
{
    using System.Threading.Tasks;

    public class LocalMailRemoteConnector : IRemoteStoreConnector
    {
        public void Activate()
        {
        }

        public Task ActivateAsync() => Task.CompletedTask;

        public void Deactivate()
        {
        }

        public Task DeactivateAsync() => Task.CompletedTask;
    }
}
