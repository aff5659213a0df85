/*
 * Two-call conversion contract: StartFileConversion starts a conversion, and
 * GetFileConversionStatus takes an id. Both calls take account and token strings.
 */
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data;

namespace OfficeSuite.BrivoVia.Contracts
{
    public interface IFileConvert
    {
        Task<FileConvertResult> StartFileConversion(string account, string token, FileConvertRequest request, System.Threading.CancellationToken cancellationToken);
        Task<FileConvertResult> GetFileConversionStatus(string account, string token, string id, System.Threading.CancellationToken cancellationToken);
    }
}
