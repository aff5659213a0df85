/*
 * Carries the go-premium wizard's opening data and adds the id of the first step, which is
 * Features when none is given. FromBaseParameters returns an instance of this type unchanged.
 * Otherwise it builds one whose flow data names the Comparison table and whose source is ClickedBy
 * parsed case-insensitively as a TriggeredBySource. When parsing fails, the source is that enum's
 * default value.
 */
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP;

namespace PDFEditorApp.WindowsStore.GoPremium
{
    public class UwpPdfExtraGoPremiumParameters : MicrosoftStoreGoPremiumParameters
    {
        public UwpPdfExtraGoPremiumParameters(string clickedBy, GA4UserFlowData userFlowData, string firstStep = null) : base(clickedBy, userFlowData)
        {
            FirstStep = firstStep ?? "Features";
        }

        public string FirstStep { get; }

        public static UwpPdfExtraGoPremiumParameters FromBaseParameters(MicrosoftStoreGoPremiumParameters parameters)
        {
            if (parameters is UwpPdfExtraGoPremiumParameters pdfExtraGoPremiumParameters)
            {
                return pdfExtraGoPremiumParameters;
            } 
            else
            {
                System.Enum.TryParse<TriggeredBySource>(parameters.ClickedBy, true, out var result);

                return new UwpPdfExtraGoPremiumParameters(parameters.ClickedBy, new GA4UserFlowData("Comparison table", result));

            }
        }
    }
}
