using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Keeps an account connected to its server while it is active.
    /// </summary>
    public interface IRemoteStoreConnector
    {
        void Activate();

        Task ActivateAsync();

        void Deactivate();

        Task DeactivateAsync();
    }
}
