/*
 * A crop tool for the Telerik image editor. It shows a LimitedCropAdorner over the preview and
 * crops to the adorner's rectangle when applied. AttachUI passes the editor to the adorner, copies
 * AspectRatio to it, computes a starting rectangle and adds the adorner to the preview panel.
 * DetachUI unhooks the adorner and clears the panel. Any drag marks the tool dirty until
 * ResetSettings recomputes the rectangle. AspectRatio reaches the adorner only in AttachUI.
 */
namespace MiraLor.Controls.ImageEditorTools
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Media.Imaging.Commands;
    using Telerik.Windows.Media.Imaging.Tools;

    public class LimitedCropTool : ToolBase
    {
        private RadImageEditor imageEditor;
        private LimitedCropAdorner cropAdorner;
        private Panel previewPanel;
        private bool isDirty;
        private double? aspectRatio;

        /// <summary>
        /// The adorner is created once, with the size limit, and reused across every attach and
        /// detach.
        /// </summary>
        public LimitedCropTool(Size limitSize)
        {
            this.cropAdorner = new LimitedCropAdorner(limitSize);
        }

        public override bool IsPreviewOverlay
        {
            get { return true; }
        }

        public override bool AffectsLayout
        {
            get { return false; }
        }

        public override bool IsDirty
        {
            get { return this.isDirty; }
        }

        public double? AspectRatio
        {
            get
            {
                return this.aspectRatio;
            }

            set
            {
                // A null value passes this check, because comparisons with null are false, so the
                // ratio can be cleared; zero or a negative value throws.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", "The aspect ratio should be greater than zero.");
                }

                this.aspectRatio = value;
            }
        }

        /// <summary>
        /// Gets or sets the initial size of the crop rectangle, if not set it defaults to 80% of image.
        /// The initial size must fit inside of image size, otherwise Width and Height properties of the crop rectangle are maximized so it can fit inside of image size.
        /// </summary>
        public Size? InitialSize { get; set; } 

        public override IImageCommand GetCommand()
        {
            return ImageCommands.Crop;
        }

        /// <summary>
        /// Rounds the rectangle to whole pixels and keeps each side at least 1, so a width of 0.4
        /// becomes 1.
        /// </summary>
        public override object GetContext()
        {
            return
                new CropCommandContext(
                (int)Math.Round(this.cropAdorner.CropRect.X),
                (int)Math.Round(this.cropAdorner.CropRect.Y),
                (int)Math.Max(1, Math.Round(this.cropAdorner.CropRect.Width)),
                (int)Math.Max(1, Math.Round(this.cropAdorner.CropRect.Height)));
        }

        public override UIElement GetSettingsUI()
        {
            return null;
        }

        /// <summary>
        /// Reads imageEditor, so it works only after AttachUI. Setting CropRect raises no change
        /// event, so the tool stays clean afterwards.
        /// </summary>
        public override void ResetSettings()
        {
            Rect rect = this.CalculateCropRectangle();
            this.cropAdorner.CropRect = rect;
            this.isDirty = false;
        }

        public override void AttachUI(ToolInitInfo previewInitInfo)
        {
            this.previewPanel = previewInitInfo.PreviewPanel;
            this.imageEditor = previewInitInfo.ImageEditor;
            this.cropAdorner.ImageEditor = this.imageEditor;

            StyleManager.SetThemeFromParent(this.cropAdorner, this.imageEditor);

            // The ratio is copied before the rect is computed, and the change handler is hooked
            // after, so setting the initial rect does not mark the tool dirty.
            this.CopySettingsToCropAdorner();
            this.ResetSettings();

            this.cropAdorner.CropRectChanged += this.CropAdorner_CropRectChanged;

            // A WPF element can have only one parent, so the adorner is removed from any earlier
            // panel before it is added.
            this.AssureHasNoParent(this.cropAdorner);
            this.previewPanel.Children.Add(this.cropAdorner);
        }

        public override void DetachUI()
        {
            this.cropAdorner.CropRectChanged -= this.CropAdorner_CropRectChanged;
            this.imageEditor = null;
            this.previewPanel.Children.Clear();
            this.previewPanel = null;
        }

        /// <summary>
        /// With a ratio, the rect uses 80% of the image's shorter side: that is its width when the
        /// ratio is above 1, or its height otherwise, and the rect is centred. Example: image
        /// 1000x800 with ratio 2 gives size 640, so the rect is 640x320 at (180, 240). Without a
        /// ratio, the rect is the centred InitialSize if given, or otherwise 80% of the image with
        /// a 10% margin.
        /// </summary>
        private Rect CalculateCropRectangle()
        {
            Rect rect = default(Rect);
            if (this.AspectRatio.HasValue)
            {
                double size = Math.Min(this.imageEditor.Image.Width, this.imageEditor.Image.Height) * .8;
                var calculateNewRectangle = true;
                if (this.InitialSize.HasValue)
                {
                    rect = this.GetRectangleBySize(this.InitialSize.Value);
                    // InitialSize is kept only if its width/height equals the ratio exactly and
                    // the rect is smaller than the image on both axes, so it is not at 0 on
                    // either.
                    if (this.AspectRatio.Value == rect.Width / rect.Height && rect.X != 0 && rect.Y != 0)
                    {
                        calculateNewRectangle = false;
                    }
                }

                double height = rect.Height;
                double width = rect.Width;
                double x;
                double y;

                if (this.AspectRatio.Value > 1)
                {
                    size = calculateNewRectangle ? size : width;
                    x = (this.imageEditor.Image.Width - size) / 2;
                    y = (this.imageEditor.Image.Height - size / this.AspectRatio.Value) / 2;
                    if (calculateNewRectangle)
                    {
                        width = size;
                        height = size / this.AspectRatio.Value;
                    }
                }
                else
                {
                    size = calculateNewRectangle ? size : height;
                    x = (this.imageEditor.Image.Width - size * this.AspectRatio.Value) / 2;
                    y = (this.imageEditor.Image.Height - size) / 2;
                    if (calculateNewRectangle)
                    {
                        width = size * this.AspectRatio.Value;
                        height = size;
                    }
                }

                rect = new Rect(x, y, width, height);
            }
            else if (this.InitialSize.HasValue)
            {
                rect = this.GetRectangleBySize(this.InitialSize.Value);
            }
            else
            {
                rect = new Rect(
                    this.imageEditor.Image.Width * 0.1,
                    this.imageEditor.Image.Height * 0.1,
                    this.imageEditor.Image.Width * 0.8,
                    this.imageEditor.Image.Height * 0.8);
            }

            return rect;
        }

        private void AssureHasNoParent(FrameworkElement element)
        {
            if (element.Parent != null)
            {
                var panel = element.Parent as Panel;

                if (panel != null)
                {
                    panel.Children.Remove(element);
                }
            }
        }

        private void CropAdorner_CropRectChanged(object sender, EventArgs e)
        {
            this.isDirty = true;
        }

        /// <summary>
        /// Centres the clamped size on the image.
        /// </summary>
        private Rect GetRectangleBySize(Size size)
        {
            Size limitedSize = this.LimitSize(size);
            double x = (this.imageEditor.Image.Width - limitedSize.Width) / 2.0;
            double y = (this.imageEditor.Image.Height - limitedSize.Height) / 2.0;
            return new Rect(x, y, limitedSize.Width, limitedSize.Height);
        }

        /// <summary>
        /// A zero side becomes 1, and in that case the other side is returned without checking it
        /// against the image. Otherwise each side larger than the image is cut to fit, so 1200x300
        /// on a 1000x800 image becomes 1000x300.
        /// </summary>
        private Size LimitSize(Size size)
        {
            if (size.Height == 0 || size.Width == 0)
            {
                return new Size(Math.Max(1, size.Width), Math.Max(1, size.Height));
            }

            if (size.Height > this.imageEditor.Image.Height || size.Width > this.imageEditor.Image.Width)
            {
                return new Size(Math.Min(this.imageEditor.Image.Width, size.Width), Math.Min(this.imageEditor.Image.Height, size.Height));
            }

            return size;
        }

        #region Copy Settings

        private void CopySettingsToCropAdorner()
        {
            this.cropAdorner.AspectRatio = this.AspectRatio;
        }
        #endregion Copy Settings
    }
}
