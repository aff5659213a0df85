using System.Windows.Media.Imaging;

namespace WordApp
{
    class TileViewModel : RectViewModel
    {
        private BitmapSource _bitmap;

        public BitmapSource Bitmap
        {
            get
            {
                return _bitmap;
            }

            set
            {
                _bitmap = value;
                // Notifies under the name "Bitmap", which must match the property name; it fires
                // even when the same bitmap is reassigned.
                NotifyPropertyChanged("Bitmap");
            }
        }
    }
}
