/*
 * Text-only banderol view model whose constructor sets nothing, leaving Text unset.
 */
namespace MiraLor.Banderols.UI.FillAndSignBanderol;

public class SavedAsReadOnlyBanderoViewModel : TextOnlyBanderolViewModel
{
    public SavedAsReadOnlyBanderoViewModel()
    {
    }
}
