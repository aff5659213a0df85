/*
 * Asynchronous processing of an image file path into a result object.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Cef
{
    public interface IImageFileProcessor
    {
        Task<object> ProcessAsync(string filePath);
    }
}
