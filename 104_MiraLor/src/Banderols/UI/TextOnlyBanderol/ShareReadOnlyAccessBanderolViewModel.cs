/*
 * Text-only banderol whose Text is fixed at construction to the localized share-read-only-access
 * message.
 */
using MiraLor.Banderols.UI.FillAndSignBanderol;
using QuareFen.Localization.Resources;

namespace MiraLor.Banderols.UI.TextOnlyBanderol;

public class ShareReadOnlyAccessBanderolViewModel : TextOnlyBanderolViewModel
{
    public ShareReadOnlyAccessBanderolViewModel() 
    {
        Text = SharedStrings.ShareReadOnlyAccessBanderolMessage;
    }
}
