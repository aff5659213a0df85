/*
 * Base for banderols that show one settable Text string.
 */
namespace MiraLor.Banderols.UI.FillAndSignBanderol;

public class TextOnlyBanderolViewModel : BanderolViewModel
{
    public string Text { get; set; }
}
