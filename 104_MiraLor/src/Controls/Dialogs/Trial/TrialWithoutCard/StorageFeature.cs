
/*
 * Plan cell showing a storage amount, formatted once from bytes when constructed.
 */
namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;

public class StorageFeature(long storageInBytes, bool partOfPremium = false) : PlanFeatureBase
{
    public string Storage { get; } = storageInBytes.ToKBytesString();

    public bool PartOfPremium { get; } = partOfPremium;
}
