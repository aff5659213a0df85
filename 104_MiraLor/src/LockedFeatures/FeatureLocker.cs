using MiraLor.AppMode;

namespace MiraLor.LockedFeatures
{
    /// <summary>
    /// Whether a premium feature is locked for the current application mode: a conversion while the purchase doesn't
    /// include it, any other feature while the user isn't premium. The products' lockers (the PDF programs') decide
    /// their own features first and fall back to this rule.
    /// </summary>
    public class FeatureLocker : IFeatureLocker
    {
        protected readonly ApplicationMode appMode;

        public FeatureLocker(ApplicationMode appMode)
        {
            this.appMode = appMode;
        }

        public virtual bool ShouldLock(string featureId)
        {
            switch (featureId)
            {
                case "Convert From PDF":
                    return !appMode.IsPdfConvertSupported;
                case "Convert From Apple iWork File":
                    return !appMode.IsAppleiWorkFileConvertSupported;
                default:
                    return appMode.IsFree;
            }
        }
    }
}
