/*
 * Subtitle selection states for main, odd and even pages, where MainSubTitle is the default zero
 * value.
 */
namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    public enum SelectedSubTitleState
    {
        MainSubTitle,
        OddPagesSubTitle,
        EvenPagesSubTitle
    }
}
