namespace MiraLor.Controls.Dialogs.OneStep
{
    /// <summary>
    /// A cell shown as a mark: the plan includes the feature or not; not included by default.
    /// </summary>
    public class ImageFeature : FeatureSupport
    {
        public ImageFeature(bool output = false)
        {
            Output = output;
        }

        public bool Output { get; }
    }
}
