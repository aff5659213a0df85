/*
 * An empty marker type placed between plan periods in the period list.
 */
namespace MiraLor.Controls.Dialogs.OneStep.LicenseDuration
{
    public class SeparatorViewModel
    {
    }
}
