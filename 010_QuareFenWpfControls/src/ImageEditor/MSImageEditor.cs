/*
 * Shows an MSBitmap inside a templated control, sizes the image view from a scale factor, and
 * hosts at most one tool that is handed the preview panel. Image changes flow through
 * ImagePropertyChangedCallback into currentImage and UpdateMainImage, which sets the image source
 * and then recomputes the view size; control size changes and ScaleFactor changes also recompute
 * the size. Nothing touches the template parts until OnApplyTemplate has fetched them and set
 * isTemplateApplied, so a tool requested earlier is parked in toolToExecuteOnApplyTemplate and
 * started later by ExecuteToolLate. Setting CropTool, and re-running the active tool after an
 * image change, both go through ExecuteTool.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Controls.ImageEditor.ImageEditorTools;

namespace QuareFen.Wpf.Controls.ImageEditor
{
    [TemplatePart(Name = "PreviewPanel", Type = typeof(Panel))]
    [TemplatePart(Name = "ScrollContent", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "MainImage", Type = typeof(Image))]
    [TemplatePart(Name = "ImageView", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "ScrollViewer", Type = typeof(ScrollViewer))]
    public class MSImageEditor : Control, ICroppable
    {
        /// <summary>
        /// Guards every method that touches template parts; it stays false until OnApplyTemplate
        /// has looked them up.
        /// </summary>
        private bool isTemplateApplied;

        private Image mainImage;
        private Panel previewPanel;
        private FrameworkElement imageView;
        private FrameworkElement scrollContent;
        private ScrollViewer scrollViewer;

        public static readonly DependencyProperty ImageProperty =
             DependencyProperty.Register(
                  "Image",
                  typeof(MSBitmap),
                  typeof(MSImageEditor),
                  new PropertyMetadata(null, ImagePropertyChangedCallback));

        /// <summary>
        /// Zero is a special value: ActualScaleFactor then fits the image to the control instead of
        /// using a fixed zoom.
        /// </summary>
        public static readonly DependencyProperty ScaleFactorProperty =
             DependencyProperty.Register(
                  "ScaleFactor",
                  typeof(double),
                  typeof(MSImageEditor),
                  new PropertyMetadata(1d, ScaleFactorChangedCallback));

        public static readonly DependencyProperty CropToolProperty =
            DependencyProperty.Register(
                 "CropTool",
                 typeof(ITool),
                 typeof(MSImageEditor),
                 new PropertyMetadata(null, CropToolChangedCallback));

        public MSImageEditor()
        {
        }

        public MSBitmap Image
        {
            get => (MSBitmap)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        /// <summary>
        /// Returns ScaleFactor unless it is zero, in which case it picks the scale that fits the
        /// whole image inside the padded control area while keeping the aspect ratio. With no
        /// laid-out size, no image, zero image height or zero inner height it falls back to 1.
        /// </summary>
        public double ActualScaleFactor
        {
            get
            {
                if (ScaleFactor == 0)
                {
                    if (ActualWidth == 0 || ActualHeight == 0)
                    {
                        return 1;
                    }

                    var actualWidth = ActualWidth - Padding.Left - Padding.Right;
                    var actualHeight = ActualHeight - Padding.Top - Padding.Bottom;

                    if (Image == null || Image.Height == 0 || actualHeight == 0)
                    {
                        return 1;
                    }

                    var imageRatio = (double)Image.Width / Image.Height;
                    
                    var controlRatio = actualWidth / actualHeight;

                    // An image wider in ratio than the control is limited by width, otherwise by
                    // height. Example: an inner area of 800x600 (ratio 1.33) and an image of
                    // 1600x900 (ratio 1.78) give 800 / 1600 = 0.5, so the view becomes 800x450.
                    if (imageRatio > controlRatio)
                    {
                        // Math.Max keeps the scale from going negative when the padding exceeds
                        // the control size.
                        return Math.Max(0, actualWidth / Image.Width);
                    }
                    else
                    {
                        return Math.Max(0, actualHeight / Image.Height);
                    }
                }
                else
                {
                    return ScaleFactor;
                }
            }
        }

        public double ScaleFactor
        {
            get => (double)GetValue(ScaleFactorProperty);
            set => this.SetValue(ScaleFactorProperty, value);
        }

        public LimitedCropTool CropTool
        {
            get => (LimitedCropTool)this.GetValue(CropToolProperty);
            set => this.SetValue(CropToolProperty, value);
        }

        /// <summary>
        /// These expose the pixel size of Image to tools; Image must be set whenever they are read.
        /// </summary>
        double ICroppable.Width => Image.Width;

        double ICroppable.Height => Image.Height;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Tool UI from a previous template is removed from the old panel before the new parts
            // are fetched.
            if (this.previewPanel != null)
            {
                this.previewPanel.Children.Clear();
            }

            this.mainImage = this.GetTemplateChild("MainImage") as Image;
            this.previewPanel = this.GetTemplateChild("PreviewPanel") as Panel;
            this.imageView = this.GetTemplateChild("ImageView") as FrameworkElement;
            this.scrollViewer = this.GetTemplateChild("ScrollViewer") as ScrollViewer;
            this.scrollContent = this.GetTemplateChild("ScrollContent") as FrameworkElement;
            // Unsubscribing first keeps a repeated template application from adding the handler
            // more than once.
            this.SizeChanged -= this.MSImageEditor_SizeChanged;
            this.SizeChanged += this.MSImageEditor_SizeChanged;
            // Set before UpdateMainImage and ExecuteToolLate, which do nothing while it is false.
            this.isTemplateApplied = true;
            this.UpdateMainImage();
            ExecuteToolLate(this);
        }

        /// <summary>
        /// The running tool is detached first, so passing it again attaches it anew and any other
        /// tool replaces it. Before the template is applied, only the latest request is kept.
        /// </summary>
        public void ExecuteTool(ITool tool)
        {
            if (!this.isTemplateApplied)
            {
                this.toolToExecuteOnApplyTemplate = tool;
                return;
            }

            // After detaching, executingTool is null, so the check below attaches any non-null
            // tool, including the one just detached; passing null only detaches.
            if (executingTool != null)
            {
                this.DetachExecutingTool();
                this.UpdateMainImage();
            }

            if (this.executingTool != tool)
            {
                this.AttacthExecutingTool(tool);
                this.UpdateMainImage();
            }
        }

        private static void ScaleFactorChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var editor = (MSImageEditor)sender;
            editor.UpdateScaleFactor();
        }

        private static void ImagePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MSImageEditor editor = (MSImageEditor)sender;
            // currentImage mirrors Image and is the value UpdateMainImage reads.
            editor.currentImage = (MSBitmap)e.NewValue;
            editor.UpdateMainImage();
            // The running tool is detached and attached again on the new image; with none running
            // a tool still waiting for the template is kept.
            if (editor.executingTool != null)
            {
                editor.ExecuteTool(editor.executingTool);
            }
        }

        private static void CropToolChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var editor = (MSImageEditor)sender;
            editor.ExecuteTool((ITool)e.NewValue);
        }

        private static void ExecuteToolLate(MSImageEditor editor)
        {
            // Runs the parked tool once and then clears it, so a later template application does
            // not start it again.
            if (editor.toolToExecuteOnApplyTemplate != null && editor.isTemplateApplied)
            {
                editor.ExecuteTool(editor.toolToExecuteOnApplyTemplate);
                editor.toolToExecuteOnApplyTemplate = null;
            }
        }

        private void MSImageEditor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateScaleFactor();
        }

        private void UpdateMainImage()
        {
            if (isTemplateApplied)
            {
                if (this.currentImage == null)
                {
                    this.mainImage.Source = null;
                }
                else
                {
                    this.mainImage.Source = this.currentImage.Bitmap;
                }
                UpdateScaleFactor();
            }
        }

        /// <summary>
        /// Sizes imageView to the image size times ActualScaleFactor, so the scrolled content grows
        /// and shrinks with the zoom; with no image the view collapses to 0x0.
        /// </summary>
        private void UpdateScaleFactor()
        {
            if (!this.isTemplateApplied)
            {
                return;
            }

            if (Image != null)
            {
                var scaleFactor = this.ActualScaleFactor;

                this.imageView.Width = scaleFactor * this.Image.Width;
                this.imageView.Height = scaleFactor * this.Image.Height;

                // The main image is made visible whenever an image is present; nothing here hides
                // it again.
                this.mainImage.Visibility = Visibility.Visible;
            }
            else
            {
                imageView.Width = 0;
                imageView.Height = 0;
            }
        }

        private void AttacthExecutingTool(ITool tool)
        {
            this.executingTool = tool;
            // The tool is handed the preview panel and the editor itself.
            this.executingTool.AttachUI(this.previewPanel, this);
        }

        private void DetachExecutingTool()
        {
            this.executingTool.DetachUI();
            this.executingTool = null;
            // The main image's opacity is reset to 1, whatever value it was left at while the tool
            // was attached.
            this.mainImage.Opacity = 1;
        }

        private MSBitmap currentImage;

        private ITool executingTool;

        /// <summary>
        /// Holds only the latest tool requested before the template was applied; an earlier request
        /// is overwritten.
        /// </summary>
        private ITool toolToExecuteOnApplyTemplate = null;
    }
}
