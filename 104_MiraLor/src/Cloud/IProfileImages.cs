using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;

namespace MiraLor.Cloud
{
    /// <summary>
    /// Loads profile pictures for signed-in accounts as WPF image sources.
    /// </summary>
    public interface IProfileImages
    {
        /// <summary>
        /// Retrieves the user profile image.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="url">The url of the picture.</param>
        /// <param name="ct">The task cancellation token.</param>
        Task<ImageSource> GetUserProfileImage(string account, string url, CancellationToken ct);
    }
}
