using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Cef.Interfaces
{
    public interface ISupportOpenLink
    {
        /// <summary>
        /// Opens the link if it has one.
        /// </summary>
        void OpenFocusedAnchorLink(string url);

        /// <summary>
        /// The count is a plain property, while fetching the link details themselves is
        /// asynchronous.
        /// </summary>
        int SelectedLinksCount { get; }

        Task<IEnumerable<HtmlLinkProperties>> GetSelectedLinksAsync();
    }
}
