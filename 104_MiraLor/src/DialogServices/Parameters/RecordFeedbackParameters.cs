using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Carries where the feedback recorder was opened from and the page that "write feedback instead" opens.
    /// </summary>
    public class RecordFeedbackParameters : IDialogParameters
    {
        public string EntryPoint { get; }

        public string NegativeRatePageUrl { get; }

        public RecordFeedbackParameters(string entryPoint, string negativeRatePageUrl = null)
        {
            EntryPoint = entryPoint;
            NegativeRatePageUrl = negativeRatePageUrl;
        }
    }
}
