using System.Threading.Tasks;

namespace MiraLor.Referral.Cello;

/// <summary>
/// Source of the Cello integration credentials.
/// </summary>
public interface ICelloCredentialsProvider
{
    /// <summary>Reads the credentials.</summary>
    Task<CelloCredentials> GetCredentialsAsync();
}
