/*
 * Serves the indexing contract by converting each request string from HTML to plain text.
 */
using System.ServiceModel;
using OfficeSuite.Ipc;
using OfficeSuite.Mail.Indexer.Contacts;

namespace OfficeSuite.Mail.Indexer
{
    [ServiceBehavior(
        UseSynchronizationContext = false, 
        InstanceContextMode = InstanceContextMode.PerSession)]
    internal class IndexingService : IIndexingService
    {
        public string ProcessRequest(string request)
        {
            return htmlTidy.HtmlToText(request);
        }

        /// <summary>
        /// Per-session instancing gives each client session its own converter, not shared across
        /// sessions.
        /// </summary>
        private Html.Tidy.HtmlTidy htmlTidy = new Html.Tidy.HtmlTidy();
    }
}
