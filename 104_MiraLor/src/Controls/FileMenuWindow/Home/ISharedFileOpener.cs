using System.Threading;
using System.Threading.Tasks;
using MiraLor.Cloud;

namespace MiraLor.Controls.FileMenuWindow.Home
{
    /// <summary>
    /// Opens a file that was shared with the user from a parsed FileId.
    /// </summary>
    public interface ISharedFileOpener
    {
        /// <summary>
        /// Parses ShareId and checks if the document should be opened normally or as a conflict.
        /// In either case opens a document and notify InfoBar if necessary.
        /// NOTE: While it always works if give a correct ID, it is advised to check string with FileIDParserLogic.IsFileIDFormat
        /// </summary>
        Task OpenSharedFileAsync(FileId fileId, CancellationToken cancellationToken);
    }
}
