/*
 * Shows a DrawingImage at a size taken from the drawing's own Width and Height rather than from
 * layout. The template must supply an Image named PART_Image, and that part's Width and Height are
 * set to 0.8 times the source's. Sizing happens in two places because either may run first. The
 * Source change callback sizes the part when the template is already applied, and OnApplyTemplate
 * sizes it from the current Source once the part exists. A nested automation peer exposes the
 * control to UI Automation as an Image.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls
{
    public class FixedSizeDrawingImage : Control
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            nameof(Source),
            typeof(DrawingImage),
            typeof(FixedSizeDrawingImage),
            new PropertyMetadata(OnSourcePropertyChanged));

        /// <summary>
        /// Found in OnApplyTemplate; stays null before that, or when the template has no Image
        /// named PART_Image, and SetImageSize then silently does nothing.
        /// </summary>
        private Image image;

        static FixedSizeDrawingImage()
        {
            // Makes WPF look up the theme style keyed by this type, which is expected to provide
            // the PART_Image template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(FixedSizeDrawingImage),
                new FrameworkPropertyMetadata(typeof(FixedSizeDrawingImage)));
        }

        public DrawingImage Source
        {
            get { return (DrawingImage)this.GetValue(SourceProperty); }
            set { this.SetValue(SourceProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            this.image = this.GetTemplateChild("PART_Image") as Image;

            // Covers a Source assigned before the template existed, when the change callback found
            // no part to size.
            if (this.Source != null)
            {
                SetImageSize(this.image, new Size(this.Source.Width, this.Source.Height));
            }
        }

        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DrawingImage newImage = (DrawingImage)e.NewValue;
            FixedSizeDrawingImage control = (FixedSizeDrawingImage)d;

            // Clearing Source collapses the part to 0 by 0 instead of keeping the previous
            // drawing's size.
            if (newImage == null)
            {
                SetImageSize(control.image, new Size(0, 0));
            }
            else
            {
                // The exception propagates out of the SetValue call that assigned Source, so the
                // caller assigning a zero-sized drawing sees it.
                if (newImage.Width == 0 || newImage.Height == 0)
                {
                    throw new InvalidOperationException(
                        "DrawingImage is missing valid dimensions. The Width and Height must be set to non-zero " +
                        "values. If your DrawingImage is derived from an SVG, ensure its conversion or design " +
                        "parameters produce valid dimensions, or consult your design team for adjustments");
                }

                SetImageSize(control.image, new Size(newImage.Width, newImage.Height));
            }
        }

        private static void SetImageSize(Image image, Size size)
        {
            if (image != null)
            {
                // BeginInit and EndInit group both size changes; with the 0.8 factor a 100 by 50
                // drawing yields an 80 by 40 image.
                image.BeginInit();
                image.Width = size.Width * 0.8;
                image.Height = size.Height * 0.8;
                image.EndInit();
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new FixedSizeDrawingImageAutomationPeer(this);
        }

        private class FixedSizeDrawingImageAutomationPeer : FrameworkElementAutomationPeer
        {
            public FixedSizeDrawingImageAutomationPeer(FixedSizeDrawingImage owner)
                : base(owner)
            {
            }

            protected override string GetClassNameCore()
            {
                return "FixedSizeDrawingImage";
            }

            protected override string GetAutomationIdCore()
            {
                return Owner.GetValue(AutomationProperties.AutomationIdProperty) as string;
            }

            protected override string GetNameCore()
            {
                // Reports the element's Name property, not AutomationProperties.Name, as the
                // automation name.
                return Owner.GetValue(NameProperty) as string;
            }

            protected override AutomationControlType GetAutomationControlTypeCore()
            {
                return AutomationControlType.Image;
            }
        }
    }
}
