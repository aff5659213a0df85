/*
 * Text-only banderol view model whose constructor sets nothing, leaving Text unset.
 */
using QuareFen.Localization.Resources;

namespace MiraLor.Banderols.UI.FillAndSignBanderol;

public class FillAndSignBanderolViewModel : TextOnlyBanderolViewModel
{
    public FillAndSignBanderolViewModel()
    {
    }
}
