using System.Windows.Media;

namespace MiraLor.ViewModels
{
    /// <summary>The colour that the colour editor dialog shows and returns.</summary>
    public class ColorEditorDialogViewModel : ViewModelBase
    {
        private Color selectedColor;

        public ColorEditorDialogViewModel(Color selectedColor)
        {
            this.selectedColor = selectedColor;
        }

        public Color SelectedColor
        {
            get => selectedColor;
            set
            {
                selectedColor = value;
                NotifyPropertyChanged();
            }
        }
    }
}
