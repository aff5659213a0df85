/*
 * Asynchronous processing of bytes from an offset, given MIME type, subtype and URL.
 */
using System.Threading.Tasks;
using OfficeSuite.Mail.Core;

namespace OfficeSuite.Mail.Cef
{
    public interface IBase64PayloadProcessor
    {
        Task<object> ProcessAsync(byte[] input, long offset, string mimeType, string mimeSubType, string url);
    }
}
