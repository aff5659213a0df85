/*
 * Names of the buy-tokens wizard steps; each string equals its constant's name.
 */
namespace MiraLor.Controls.Dialogs.Consumables;

public static class BuyConsumablesWizardSteps
{
    public const string BuyTokens = nameof(BuyTokens);
    public const string Success = nameof(Success);
    public const string Checkout = nameof(Checkout);
}
