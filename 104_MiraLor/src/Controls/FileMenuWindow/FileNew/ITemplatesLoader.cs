/*
 * Async loader that returns template groups for a language code and takes a cancellation token to
 * stop loading.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Controls.FileMenuWindow.FileNew
{
    public interface ITemplatesLoader
    {
        Task<IEnumerable<FileMenuNewFileItemTemplates>> LoadTemplates(string language, CancellationToken cancellationToken);
    }
}
