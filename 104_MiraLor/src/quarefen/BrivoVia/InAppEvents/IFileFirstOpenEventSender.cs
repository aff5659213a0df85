using System.Threading.Tasks;

namespace QuareFen.BrivoVia.InAppEvents
{
    public interface IFileFirstOpenEventSender
    {
        /// <summary>
        /// Sends the account service an event the first time a file of this content type is opened.
        /// </summary>
        Task ReportIfFirstAsync(string contentType);
    }
}
