namespace GalreRex.Organizer.Wpf.Windows.Services
{
    using System.Threading.Tasks;

    using GalreRex.Organizer.Common.Enums;
    using GalreRex.Organizer.Core;

    /// <summary>
    /// Service for opening ChangeLogin window.
    /// </summary>
    /// <typeparam name="TAccount">The type of the account.</typeparam>
    public interface IChangeLoginWindowService<in TAccount> where TAccount : IAccount
    {
        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="connectionType">The connection type.</param>
        /// <returns>True if user has been logged in new account; false or null otherwise.</returns>
        Task<bool?> ShowDialog(TAccount account, ConnectionType connectionType);

        /// <summary>
        /// Shows the gmail dialog.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="connectionType">The connection type.</param>
        /// <returns>True if user has been logged in new account; false or null otherwise.</returns>
        Task<bool?> ShowGmailDialog(TAccount account, ConnectionType connectionType);
    }
}
