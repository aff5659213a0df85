/*
 * Holds the popup text as a property that raises change notification through SetProperty.
 */
namespace MiraLor
{
    public class SideBarPopupViewModel : ViewModelBase
    {
        private string text;
        public SideBarPopupViewModel(string text)
        {
            Text = text;
        }

        public string Text { get => text; set => SetProperty(ref text, value); }
    }
}
