/*
 * Bindable state for resize handles: whether they work in crop-picture mode, and their opacity,
 * which starts fully opaque at 1.
 */
namespace TextEditing
{
    class ResizingThumbViewModel : MiraLor.ViewModelBase
    {
        private bool cropPictureMode;
        public bool CropPictureMode
        {
            get
            {
                return cropPictureMode;
            }
            set
            {
                SetProperty(ref cropPictureMode, value);
            }
        }

        private double opacity=1;
        public double Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                SetProperty(ref opacity, value);
            }
        }
    }
}
