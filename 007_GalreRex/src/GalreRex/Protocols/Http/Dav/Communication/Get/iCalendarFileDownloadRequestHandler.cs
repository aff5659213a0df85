/*
 * Turns a download response into an iCalendarFile by reading the whole body as bytes and storing
 * its decoded text as Content.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Get;

using System.Text;

internal class iCalendarFileDownloadRequestHandler : CalDavRequestHandler<iCalendarFile>
{
    public override async Task<iCalendarFile> Handle(HttpResponseMessage response)
    {
        var iCalendarFileContent = await response.Content.ReadAsByteArrayAsync();

        // Decodes as UTF-8 whatever charset the response declares.
        var iCalendarContent = Encoding.UTF8.GetString(iCalendarFileContent, 0, iCalendarFileContent.Length);

        var result = new iCalendarFile { Content = iCalendarContent };

        return result;
    }
}
