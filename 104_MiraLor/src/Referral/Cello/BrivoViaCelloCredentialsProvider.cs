/*
 * Builds Cello credentials from the signed-in BrivoVia user. The provider asks the BrivoVia API
 * for a Cello JWT, checks the reply and pairs it with a script URL chosen from the returned
 * product id.
 */
using QuareFen.BrivoVia;
using OfficeSuite.BrivoVia;

namespace MiraLor.Referral.Cello;

public class CelloCredentials
{
    public CelloCredentials(string productId, string token, string scriptUrl)
    {
        ProductId = productId;
        Token = token;
        ScriptUrl = scriptUrl;
    }

    public string ProductId { get; }
    public string Token { get; }
    public string ScriptUrl { get; }
}

public class BrivoViaCelloCredentialsProvider(IBrivoViaService brivoViaService) : ICelloCredentialsProvider
{
    public async Task<CelloCredentials> GetCredentialsAsync()
    {
        string productUserId = brivoViaService.User.Account;
        // The account is passed as both the product user id and the last id argument, along with
        // the user's token. The call cannot be cancelled.
        var result = await brivoViaService.Api.GenerateCelloJwt(productUserId, brivoViaService.User.Token, productUserId, System.Threading.CancellationToken.None);

        // A null result, an empty JWT or an empty product id is treated as an error and never
        // becomes a credential.
        if (result is null || string.IsNullOrEmpty(result.Jwt) || string.IsNullOrEmpty(result.ProductId))
        {
            throw new InvalidOperationException("BrivoVia did not return Cello credentials.");
        }

        // A product id that contains "stage", in any case, gets the sandbox script; any other id
        // gets the production one.
        string scriptUrl = CelloScriptUrls.ForProductId(result.ProductId);
        return new CelloCredentials(result.ProductId, result.Jwt, scriptUrl);
    }
}
