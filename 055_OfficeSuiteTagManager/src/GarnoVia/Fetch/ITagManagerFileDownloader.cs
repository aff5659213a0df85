/*
 * Contract for downloading a given container version, cancellable through a token.
 */
using System.Threading;
using System.Threading.Tasks;
namespace OfficeSuite.TagManager.GarnoVia.Fetch;

public interface ITagManagerFileDownloader
{
    Task Download(long containerVersion, CancellationToken ct);
}
