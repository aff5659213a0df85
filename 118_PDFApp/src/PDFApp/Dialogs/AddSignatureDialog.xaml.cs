/*
 * Collects a signature in one of three ways, chosen by the selected tab: ink strokes drawn on a
 * canvas, typed text, or an image file the view model picks. Stroke, text, Clear and tab-change
 * events all lead to UpdateDialogLayout, which enables Apply and Clear only while the current tab
 * holds content. A picked image is scaled down and, unless it is already 32-bit BGRA, recoloured
 * into black ink on a transparent background before it is shown. The Drawing property builds its
 * result from whatever the selected tab holds at the moment it is read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace PDFApp.Dialogs
{
    using MiraLor;
    using System.Globalization;

    public partial class AddSignatureDialog : MiraLor.DialogWindowBase
    {
        /// <summary>
        /// Runs the layout update after InitializeComponent, because it reads the named controls,
        /// so the buttons match the content before any user input.
        /// </summary>
        public AddSignatureDialog()
        {
            InitializeComponent();
            UpdateDialogLayout();
        }

        /// <summary>
        /// Tab 0 turns each ink stroke into a filled outline, tab 1 turns the text into glyph
        /// geometry, and any other index falls through to the image branch.
        /// </summary>
        public Drawing Drawing
        {
            get
            {
                if (TabControl.SelectedIndex == 0)
                {
                    var drawing = new DrawingGroup();
                    // Clip removes the parts of the strokes lying outside the canvas bounds from
                    // the canvas's own collection, so reading this property also trims what the
                    // user sees.
                    InkCanvas.Strokes.Clip(new Rect(InkCanvas.RenderSize));
                    foreach (var stroke in InkCanvas.Strokes)
                    {
                        var geometryDrawing = new GeometryDrawing();

                        // Both pen and fill use the stroke colour, because GetGeometry returns the
                        // stroke's outline, and the fill paints its inside.
                        geometryDrawing.Pen = new Pen(new SolidColorBrush(stroke.DrawingAttributes.Color), stroke.DrawingAttributes.Width);
                        geometryDrawing.Brush = new SolidColorBrush(stroke.DrawingAttributes.Color);
                        geometryDrawing.Geometry = stroke.GetGeometry();

                        drawing.Children.Add(geometryDrawing);
                    }

                    return drawing;
                }
                else if (TabControl.SelectedIndex == 1)
                {
                    var brush = TextBox.Foreground;
                    var formattedText = new FormattedText(
                        TextBox.Text,
                        CultureInfo.CurrentCulture,
                        TextBox.FlowDirection,
                        new Typeface(TextBox.FontFamily, TextBox.FontStyle, TextBox.FontWeight, TextBox.FontStretch),
                        TextBox.FontSize,
                        brush);
                    // The glyph outline starts at the origin and is filled with the text box's
                    // foreground brush, with no pen.
                    var geometryDrawing = new GeometryDrawing(brush, null, formattedText.BuildGeometry(new Point(0, 0)));
                    return new DrawingGroup
                    {
                        Children = { geometryDrawing }
                    };
                }
                
                // Null means no image was chosen; otherwise the bitmap is passed to
                // RubberStampFactory.Create.
                if (Image.Source == null)
                    return null;

                return RubberStampFactory.Create(Image.Source);
            }
        }

        private void OnApply(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void OnButtonCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OnButtonClear(object sender, RoutedEventArgs e)
        {
            // Only the selected tab is emptied; content on the other tabs stays until its own tab
            // is cleared.
            switch (TabControl.SelectedIndex)
            {
                case 0: InkCanvas.Strokes.Clear(); break;
                case 1: TextBox.Text = string.Empty; break;
                case 2: Image.Source = null; break;
            }
            UpdateDialogLayout();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateDialogLayout();
        }

        private void OnStrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            UpdateDialogLayout();
        }

        private void OnStrokeErased(object sender, RoutedEventArgs e)
        {
            UpdateDialogLayout();
        }

        /// <summary>
        /// A tab index outside 0 to 2 leaves isChanged false, which disables both Apply and Clear.
        /// </summary>
        private void UpdateDialogLayout()
        {
            bool isChanged = false;
            switch (TabControl.SelectedIndex)
            {
                case 0:
                    isChanged = InkCanvas.Strokes.Count > 0;
                    // The prompt label for the current tab is dimmed once content exists and
                    // enabled again when it is removed.
                    Drawlabel.IsEnabled = !isChanged;
                    break;
                case 1:
                    // Whitespace counts as empty: text of three spaces trims to length 0 and keeps
                    // Apply disabled.
                    isChanged = TextBox.Text.Trim().Length > 0;
                    TypeLabel.IsEnabled = !isChanged;
                    break;
                case 2:
                    isChanged = Image.Source != null;
                    SelectImageButton.IsEnabled = !isChanged;
                    break;
            }

            ButtonApply.IsEnabled = isChanged;
            ClearButton.IsEnabled = isChanged;
        }

        private void OnTabChanged(object sender, SelectionChangedEventArgs e)
        {
            // The refresh is queued on the dispatcher, so it runs after the current
            // selection-change handling has finished rather than inside it.
            this.Dispatcher.BeginInvoke(new Action(() => { UpdateDialogLayout(); }));
        }

        private void OnSelectImage(object sender, RoutedEventArgs e)
        {
            // The signature view model asks for the file: the editor's through its own file selector.
            string fileName = ((PDFCommon.ViewModels.SignatureViewModel)DataContext).SelectImageFile();
            // A null file name means nothing was chosen, so the image and buttons stay as they
            // were.
            if (fileName != null)
            {
                try
                {
                    Image.Source = CreateBitmap(fileName);
                }
                catch (OutOfMemoryException)
                {
                    // The out-of-memory case gets its own localized text; this catch must stay
                    // ahead of the general one, which would otherwise take it.
                    MiraLor.GaldeTix.Show(
                        OfficeSuite.Localization.LocalizersRegistry.Localize("OutOfMemoryError"),
                        OfficeSuite.Localization.LocalizersRegistry.Localize("ErrorTitle"),
                        GaldeTixButton.OK,
                        GaldeTixImage.Error);
                    return;
                }
                catch (Exception ex)
                {
                    // On any other load failure the exception message is shown, and the early
                    // return leaves Image.Source and the buttons unchanged.
                    MiraLor.GaldeTix.Show(
                        ex.Message,
                        OfficeSuite.Localization.LocalizersRegistry.Localize("ErrorTitle"),
                        GaldeTixButton.OK,
                        GaldeTixImage.Error);
                    return;
                }

                UpdateDialogLayout();
            }
        }

        /// <summary>
        /// Loads the file, caps its longer side at 1024 pixels and, for formats other than Bgra32,
        /// rebuilds it as black pixels whose opacity comes from their darkness.
        /// </summary>
        private static BitmapSource CreateBitmap(string path)
        {
            BitmapSource image = new BitmapImage(new Uri(path));

            if (image.PixelWidth > 1024 || image.PixelHeight > 1024)
            {
                // The scale is uniform and set by the longer side: 4000 by 2000 gives 1024 / 4000
                // = 0.256, which yields 1024 by 512.
                var scale = 1024.0 / Math.Max(image.PixelWidth, image.PixelHeight);
                image = new TransformedBitmap(image, new ScaleTransform(scale, scale));
            }

            // A Bgra32 image is returned as it is, keeping its own colours and alpha without
            // recolouring.
            if (image.Format == PixelFormats.Bgra32)
                return image;

            image = new FormatConvertedBitmap(image, PixelFormats.Bgra32, null, 1.0);

            // Four bytes per pixel in B, G, R, A order; the stride is width times 4, with no row
            // padding.
            var pixels = new byte[image.PixelWidth * image.PixelHeight * 4];
            image.CopyPixels(pixels, image.PixelWidth * 4, 0);

            double threshold = 127;

            var color = Colors.Black;

            for (int i = 0; i < image.PixelWidth * image.PixelHeight; ++i)
            {
                // Brightness is the integer mean of the three colour bytes, and any alpha the
                // converted pixel had is ignored.
                int nativeAlpha = ((int)pixels[i * 4] + (int)pixels[i * 4 + 1] + (int)pixels[i * 4 + 2]) / 3;
                // Mid-tones and lighter become fully transparent: a mean of 150 is raised to 255,
                // which gives alpha 0.
                if (nativeAlpha > threshold)
                    nativeAlpha = 255;
                pixels[i * 4] = color.B;
                pixels[i * 4 + 1] = color.G;
                pixels[i * 4 + 2] = color.R;
                // Darkness becomes opacity: colour bytes 30, 60, 90 average to 60, giving alpha
                // 195, and a mean of exactly 127 gives alpha 128.
                pixels[i * 4 + 3] = (byte)(255 - nativeAlpha);
            }

            // The new bitmap keeps the DPI of the scaled image, so it appears at the same physical
            // size.
            return BitmapSource.Create(image.PixelWidth, image.PixelHeight,
                image.DpiX, image.DpiY, PixelFormats.Bgra32, null, pixels, image.PixelWidth * 4);
        }
    }
}
