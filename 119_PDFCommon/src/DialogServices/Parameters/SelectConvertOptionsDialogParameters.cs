using QuareFen.Framework.Wpf.DialogService;

namespace PDFCommon.DialogServices.Parameters
{
    internal class SelectConvertOptionsDialogParameters : IDialogParameters
    {
        /// <summary>
        /// featureId is passed to PremiumFeatureCommand for Apply; numberOfPages is checked against
        /// the 100-page limit; isPdfEditor tells the editor from the viewer.
        /// </summary>
        public SelectConvertOptionsDialogParameters(string featureId, int numberOfPages, bool isPdfEditor)
        {
            this.FeatureId = featureId;
            this.NumberOfPages = numberOfPages;
            this.IsPdfEditor = isPdfEditor;
        }

        public bool IsPdfEditor { get; }

        public string FeatureId { get; }

        public int NumberOfPages { get; }
    }
}
