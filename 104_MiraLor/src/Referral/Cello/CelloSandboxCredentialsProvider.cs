/*
 * Issues Cello sandbox credentials locally, with no network call. It checks the configuration,
 * signs an HS512 JWT for the current user's account with the product secret, and returns the token
 * with the sandbox script URL.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using QuareFen.BrivoVia;

namespace MiraLor.Referral.Cello;

public class CelloSandboxCredentialsProvider(
    CelloSandboxConfiguration configuration,
    IUserProvider userProvider) : ICelloCredentialsProvider
{
    public Task<CelloCredentials> GetCredentialsAsync()
    {
        if (!configuration.IsConfigured)
        {
            // This throws before any task is created, so callers see the exception synchronously
            // rather than from an awaited task.
            throw new InvalidOperationException("The Cello sandbox is not configured.");
        }

        string email = userProvider.User.Account;
        CelloCredentials credentials = new(
            configuration.ProductId,
            CreateToken(email),
            "https://assets.sandbox.cello.so/app/latest/cello.js");
        return Task.FromResult(credentials);
    }

    private string CreateToken(string productUserId)
    {
        string header = ToBase64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS512\",\"typ\":\"JWT\"}"));
        string payload = ToBase64Url(JsonSerializer.SerializeToUtf8Bytes(new
        {
            prodId = configuration.ProductId,
            prodUserId = productUserId,
            iat = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
        }));

        // The signature is an HMAC-SHA512 over the UTF-8 bytes of "header.payload", keyed by the
        // UTF-8 secret. Because iat is in seconds, calls made in different seconds give different
        // tokens.
        string unsignedToken = header + "." + payload;
        using HMACSHA512 hmac = new(Encoding.UTF8.GetBytes(configuration.ProductSecret));
        string signature = ToBase64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(unsignedToken)));
        return unsignedToken + "." + signature;
    }

    /// <summary>
    /// Produces base64url without padding. Each three bytes become four characters, so the 64-byte
    /// HMAC gives 88 characters, and trimming the two '=' leaves 86.
    /// </summary>
    private static string ToBase64Url(byte[] bytes)
    {
        return Convert.ToBase64String(bytes)
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');
    }
}
