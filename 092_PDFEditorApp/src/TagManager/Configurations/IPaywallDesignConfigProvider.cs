/*
 * Supplies the paywall layout to use, chosen from the PaywallDesign values: the old design, table
 * variants or plan-column variants.
 */
namespace PDFEditorApp.TagManager.Configurations
{
    public interface IPaywallDesignConfigProvider
    {
        PaywallDesign GetPaywallDesign();
    }

    public enum PaywallDesign
    {
        Old,
        TableWithOneOff,
        TableNewDesign,
        PlansFourColumns,
        PlansThreeColumnsWithFree,
        PlansThreeColumnsWithOneOff,
    }
}
