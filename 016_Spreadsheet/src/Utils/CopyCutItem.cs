/*
 * Exposes a selection rectangle and its side visibility to bindings, giving the position, size and
 * clip area of a copy or cut outline.
 */
using ExcelDocument;
using ExcelLibInterop;
using Spreadsheet.ViewModels;
using System.ComponentModel;
using System.Windows;

namespace Spreadsheet.Utils
{
    public class CopyCutItem : INotifyPropertyChanged
    {
        private SelectionPosAndVisibility rect;

        public double Top
        {
            get { return rect.Rect.Top; }
        }

        public double Left
        {
            get { return rect.Rect.Left; }
        }

        public double Width
        {
            get { return rect.Rect.Width; }
        }

        public double Height
        {
            get
            {
                return rect.Rect.Height;
            }
        }

        /// <summary>
        /// Trims hidden sides in the item's own coordinates: 3 off a hidden left or top, 7 off
        /// width or height for a hidden right or bottom. A 100 by 20 rect with only the right
        /// hidden gives (0, 0, 93, 20); an empty rect or no visible side gives Rect.Empty.
        /// </summary>
        public Rect ClipRect
        {
            get
            {
                if (!rect.Rect.IsEmpty && (rect.LeftVisible || rect.RightVisible || rect.TopVisible || rect.BottomVisible))
                {
                    return new Rect(
                    rect.LeftVisible ? 0 : 3,
                    rect.TopVisible ? 0 : 3,
                    rect.Rect.Width - (rect.RightVisible ? 0 : 7),
                    rect.Rect.Height - (rect.BottomVisible ? 0 : 7));
                }

                return Rect.Empty;
            }
        }

        public CopyCutItem(ExcelLibInterop.SelectionPosAndVisibility rect)
        {
            this.rect = rect;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
