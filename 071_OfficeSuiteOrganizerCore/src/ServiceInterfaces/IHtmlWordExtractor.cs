using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    /// <summary>
    /// Extracts the text words from HTML. The work can be cancelled.
    /// </summary>
    public interface IHtmlWordExtractor
    {
        /// <summary>
        /// Extracts words from the html fragment.
        /// </summary>
        Task<string> ExtractWords(string html, CancellationToken cancellationToken);
    }
}
