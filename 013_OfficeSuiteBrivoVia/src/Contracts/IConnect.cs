/*
 * Contract for code-based sign-in, pairing a code with either a redirect URI and login kind or
 * connect metadata; it also asks whether connect is enabled and for a country code.
 */
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data;

namespace OfficeSuite.BrivoVia.Contracts
{
    public interface IConnect
    {
        Task<LoginData> SignWithCode(string code, string redirectUri, LoginKind type, System.Threading.CancellationToken ct);
        Task<LoginData> ConnectByCodeWithMetadata(string code, ConnectWithCodeMetadata metadata, System.Threading.CancellationToken ct);
        Task<bool> CheckConnectEnabled(System.Threading.CancellationToken ct);
        Task<string> GetCountryCode(System.Threading.CancellationToken ct);
    }
}
