/*
 * Base for a registry of locked features keyed by feature id. The registry is a dictionary of
 * factory delegates filled lazily: the first read of FeatureFactory creates it and calls the
 * subclass's RegisterFeatures, which adds entries through AddFeature. TryGetFeature and the
 * Features list call those delegates, so each request gets a new LockedFeatureViewModel.
 */
namespace MiraLor.LockedFeatures;

public abstract class LockedFeaturesBase : ILockedFeatures
{
    /// <summary>
    /// String keys that subclasses pass as dialog titles and messages when they register features.
    /// </summary>
    protected const string ExportToPdfTitleKey = "ExportToPdfPremiumFeatureDialogTitle";
    protected const string ExportToPdfMsgKey = "ExportToPdfPremiumFeatureDialogMessage";
    protected const string InsertOnlinePictureTitleKey = "InsertOnlinePicturePremiumFeatureDialogTitle";
    protected const string InsertOnlinePictureMsgKey = "InsertOnlinePicturePremiumFeatureDialogMessage";
    protected const string ProtectDocumentTitleKey = "ProtectDocumentPremiumFeatureDialogTitle";
    protected const string ProtectDocumentMsgKey = "ProtectDocumentFeatureMessage";
    protected const string PrintDocumentTitleKey = "PrintDocumentPremiumFeatureDialogTitle";
    protected const string PrintDocumentMsgKey = "PrintDocumentPremiumFeatureDialogMessage";
    protected const string ChangeAuthorTitleKey = "ChangeAuthorTitle";
    protected const string ChangeAuthorMsgKey = "ChangeAuthorgMessage";
    protected const string ConvertAppleiWorkFilesTitleKey = "ConvertAppleiWorkFilesTitle";
    protected const string ConvertAppleiWorkFilesMessageKey = "ConvertAppleiWorkFilesMessage";
    // feature keys
    protected const string InsertVideoAudioIntoPresentationsKey = "InsertVideoAudioIntoPresentations";
    protected const string ApplyDifferentThemesKey = "ApplyDifferentThemes";
    protected const string AddSlideTransitionsAnimationEffectsKey = "AddSlideTransitionsAnimationEffects";
    protected const string EncryptProtectDocumentsKey = "EncryptProtectDocuments";
    protected const string PrintExportPDFWithoutWatermarkKey = "PrintExportPDFWithoutWatermark";

    /// <summary>
    /// Stays null until FeatureFactory is first read; AddFeature writes to this field directly, so
    /// it only works from RegisterFeatures or after that first read.
    /// </summary>
    private Dictionary<string, Func<LockedFeatureViewModel>> featureFactory = null;
    protected Dictionary<string, Func<LockedFeatureViewModel>> FeatureFactory
    {
        get
        {
            if (featureFactory == null)
            {
                InitializeFeatureFactory();
            }
            return featureFactory;
        }
    }

    /// <summary>Every registered feature, each a new view model.</summary>
    public IEnumerable<LockedFeatureViewModel> Features => FeatureFactory.Values.Select(createFeature => createFeature()).ToList();

    public bool TryGetFeature(string featureId, out LockedFeatureViewModel feature)
    {
        // An empty id throws ArgumentNullException just like null; an unknown id returns false
        // with feature set to null.
        if (string.IsNullOrEmpty(featureId)) throw new ArgumentNullException(nameof(featureId));

        feature = FeatureFactory.TryGetValue(featureId, out var featureProvider)
            ? featureProvider()
            : null;

        return feature is not null;
    }

    /// <summary>
    /// Registering an id twice keeps the last entry; the delegate captures the arguments, so every
    /// lookup builds a fresh view model from them.
    /// </summary>
    protected void AddFeature(string featureId, string featureName, string featureLockedMessage,
        string imageSource,
        IEnumerable<string> relatedFeatures = null,
        string continueButtonText = null, bool continueOnCancel = false, bool isUltimate = false)
     => featureFactory[featureId] = () => new LockedFeatureViewModel(featureId, featureName, featureLockedMessage,
         imageSource, relatedFeatures, continueButtonText, continueOnCancel, isUltimate);

    #region Features

    /// <summary>
    /// Returns a new list of five feature keys on each call, for subclasses to pass as related
    /// features.
    /// </summary>
    protected IEnumerable<string> GetConvertAppleiWorkFilesRelatedFeatures()
       => new List<string>
       {
            InsertVideoAudioIntoPresentationsKey,
            ApplyDifferentThemesKey,
            AddSlideTransitionsAnimationEffectsKey,
            EncryptProtectDocumentsKey,
            PrintExportPDFWithoutWatermarkKey
       };

    #endregion

    #region Feature Factory

    private void InitializeFeatureFactory()
    {
        // The field is set before RegisterFeatures runs, so AddFeature calls made inside it find a
        // dictionary.
        featureFactory = new();
        RegisterFeatures();
    }

    protected abstract void RegisterFeatures();

    #endregion
}
