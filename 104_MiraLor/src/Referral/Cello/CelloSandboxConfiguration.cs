/*
 * Holds the Cello sandbox product id and secret, which must both be non-empty to count as
 * configured. ToString prints only the product id, never the secret.
 */
namespace MiraLor.Referral.Cello;

public sealed record CelloSandboxConfiguration(string ProductId, string ProductSecret)
{
    public static readonly CelloSandboxConfiguration Empty = new(string.Empty, string.Empty);

    public bool IsConfigured => !string.IsNullOrEmpty(ProductId) && !string.IsNullOrEmpty(ProductSecret);

    public override string ToString()
    {
        if (!IsConfigured)
        {
            return "not configured";
        }

        return $"{nameof(CelloSandboxConfiguration)} {{ {nameof(ProductId)} = {ProductId} }}";
    }
}
