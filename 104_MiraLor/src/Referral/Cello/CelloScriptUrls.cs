namespace MiraLor.Referral.Cello;

/// <summary>
/// Picks the Cello script URL for a product id: ids that contain the sandbox marker use the
/// sandbox script, all others the production script.
/// </summary>
internal static class CelloScriptUrls
{
    public const string Production = "https://assets.cello.so/app/latest/cello.js";
    public const string Sandbox = "https://assets.sandbox.cello.so/app/latest/cello.js";

    private const string SandboxProductIdMarker = "stage";

    public static string ForProductId(string productId)
    {
        // A null product id gives a null comparison, which is not >= 0, so it falls through to
        // Production.
        return productId?.IndexOf(SandboxProductIdMarker, StringComparison.OrdinalIgnoreCase) >= 0
            ? Sandbox
            : Production;
    }
}
