/*
 * Holds what is shown when no annotation is selected. The constructor fills an observable icon
 * list from the document's "Text" annotation icons. Each entry gets its localized name, a shared
 * localized group label and a bitmap drawn in the selection colour at most 20 by 20. The remaining
 * properties are plain values: IsReadOnly starts true and Date starts empty.
 */
using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using PDFCommon;
using PDFCommon.Utils;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PDFEditorApp.ViewModels
{
    public class NoSelectionEditorViewModel : BindableBase
    {
        private readonly PDF.Document document;
        private string iconCategory = "Text";
        private int iconSize = 20;

        public NoSelectionEditorViewModel(PDF.Document document)
        {
            this.document = document;

            Icons = new ObservableCollection<AnnotationIcon>();
            // Each icon name is localized through the key "Icon_" plus the name.
            foreach (var iconName in document.GetAnnotationIconNames(iconCategory))
            {
                var icon = new AnnotationIcon
                {
                    Name = iconName,
                    DisplayName = OfficeSuite.Localization.LocalizersRegistry.Localize(string.Format("Icon_{0}", iconName)),
                    Icon = GetIcon(iconCategory, iconName, PdfColors.SelectionColor, iconSize, iconSize),
                    Group = OfficeSuite.Localization.LocalizersRegistry.Localize("IconGroup"),
                    IsVisible = true,
                };

                Icons.Add(icon);
            }

        }

        public bool IsReadOnly { get; private set; } = true;

        public bool IsLocked { get; set; }

        public string Title { get; set; }

        public string Subject { get; set; }

        public string Date { get; private set; } = string.Empty;

        public MarkupAnnotationView MarkupEditor { get; private set; }
        public ObservableCollection<AnnotationIcon> Icons { get; private set; }

        /// <summary>
        /// Turns the native icon bitmap into a WPF BitmapSource, reading its buffer as 32-bit BGRA
        /// with the display DPI on both axes. It returns null when the pixel pointer is zero, so an
        /// icon's image can be null.
        /// </summary>
        private BitmapSource GetIcon(string category, string name, System.Windows.Media.Color color, int maxWidth, int maxHeight)
        {
            var bitmap = this.document.GetAnnotationIcon(category, name, new Rgb(color.R, color.G, color.B), maxWidth, maxHeight);
            if (bitmap.Pixels != IntPtr.Zero)
            {
                var dpi = PDF.Controls.DisplayUtils.Dpi;
                // With 4 bytes per pixel the stride is width*4 and the buffer size is
                // height*stride. For example, a 20x16 bitmap gives stride 80 and size 1280.
                return BitmapSource.Create(bitmap.Width, bitmap.Height, dpi, dpi, PixelFormats.Bgra32, null, bitmap.Pixels, bitmap.Height * bitmap.Width * 4, bitmap.Width * 4);
            }

            return null;
        }
    }
}
