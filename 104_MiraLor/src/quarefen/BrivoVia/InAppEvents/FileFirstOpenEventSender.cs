using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.BrivoVia.InAppEvents
{
    /// <summary>
    /// Reports each content type once per run, through the account service's event API.
    /// </summary>
    public class FileFirstOpenEventSender : IFileFirstOpenEventSender
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly ConcurrentDictionary<string, bool> reportedContentTypes = new ConcurrentDictionary<string, bool>();

        public FileFirstOpenEventSender(IBrivoViaService brivoViaService)
        {
            this.brivoViaService = brivoViaService;
        }

        public Task ReportIfFirstAsync(string contentType)
        {
            if (string.IsNullOrEmpty(contentType) || !reportedContentTypes.TryAdd(contentType, true))
            {
                return Task.CompletedTask;
            }

            var payload = new Dictionary<string, string>
            {
                ["event"] = "file_first_open",
                ["content_type"] = contentType,
            };
            return brivoViaService.EventApi.LogActiveEvent(payload, CancellationToken.None);
        }
    }
}
