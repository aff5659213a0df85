using MiraLor.LockedFeatures;

namespace WordApp
{
    /// <summary>
    /// The word processor's premium features that WordWindow's commands name: protecting the document and threaded
    /// comments, each with the texts that the spreadsheet's locked features show for them.
    /// </summary>
    public class WordLockedFeatures : LockedFeaturesBase
    {
        protected override void RegisterFeatures()
        {
            AddFeature("Protect Document", ProtectDocumentTitleKey, ProtectDocumentMsgKey, "ProtectDocument");
            AddFeature("Threaded Comment", "ThreadedCommentsPremiumFeatureDialogTitleNew", "ThreadedCommentsPremiumFeatureDialogMessage", "InsertComment");
        }
    }
}
