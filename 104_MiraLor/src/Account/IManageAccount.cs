using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Account
{
    /// <summary>
    /// Contract for a class responsible for account manage.
    /// </summary>
    public interface IManageAccount
    {
        /// <summary>
        /// Opens the account manage in browser.
        /// </summary>
        Task Manage();
        /// <summary>
        /// Unlike Manage, this operation accepts a cancellation token.
        /// </summary>
        Task ManageDevices(CancellationToken cancellationToken);
    }
}
