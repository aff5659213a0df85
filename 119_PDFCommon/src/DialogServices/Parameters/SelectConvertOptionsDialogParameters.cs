using QuareFen.Framework.Wpf.DialogService;

namespace PDFCommon.DialogServices.Parameters
{
    internal class SelectConvertOptionsDialogParameters : IDialogParameters
    {
        /// <summary>
        /// featureId is passed to PremiumFeatureCommand for Apply; numberOfPages is checked against
        /// the 100-page limit.
        /// </summary>
        public SelectConvertOptionsDialogParameters(string featureId, int numberOfPages)
        {
            this.FeatureId = featureId;
            this.NumberOfPages = numberOfPages;
        }

        public string FeatureId { get; }

        public int NumberOfPages { get; }
    }
}
