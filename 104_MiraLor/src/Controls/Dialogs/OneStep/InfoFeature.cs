namespace MiraLor.Controls.Dialogs.OneStep
{
    /// <summary>
    /// A cell shown as text, such as the plan's storage size; the best seller's column is set
    /// apart.
    /// </summary>
    public class InfoFeature : FeatureSupport
    {
        public InfoFeature(string info, bool isBestSeller = false)
        {
            Info = info;
            IsBestSeller = isBestSeller;
        }

        public string Info { get; }

        public bool IsBestSeller { get; }
    }
}
