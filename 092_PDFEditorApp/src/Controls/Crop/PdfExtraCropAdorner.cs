/*
 * Crop adorner with four edge thumbs taken from its control template. It sets its own default
 * style key so the template for this type is used, and gives the base limited crop adorner a size
 * of int.MaxValue in both dimensions. Each thumb's drag start, drag and drag end are wired to
 * inherited handlers, with a separate delta handler for each edge.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PDFEditorApp.Controls.Crop
{
    /// <summary>
    /// These are the template parts the code relies on. If the template lacks one, GetTemplateChild
    /// returns null and subscribing to that thumb throws NullReferenceException; a part of another
    /// type makes the cast throw.
    /// </summary>
    [TemplatePart(Name = ThumbLName, Type = typeof(Thumb))]
    [TemplatePart(Name = ThumbRName, Type = typeof(Thumb))]
    [TemplatePart(Name = ThumbBName, Type = typeof(Thumb))]
    [TemplatePart(Name = ThumbTName, Type = typeof(Thumb))]
    class PdfExtraCropAdorner : QuareFen.Wpf.Controls.ImageEditor.ImageEditorTools.LimitedCropAdorner
    {
        private const string ThumbLName = "ThumbL";
        private const string ThumbRName = "ThumbR";
        private const string ThumbBName = "ThumbB";
        private const string ThumbTName = "ThumbT";

        private Thumb thumbL;
        private Thumb thumbR;
        private Thumb thumbB;
        private Thumb thumbT;

        /// <summary>
        /// Without this metadata override, WPF would apply the base class's default style.
        /// </summary>
        static PdfExtraCropAdorner()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PdfExtraCropAdorner),
                new FrameworkPropertyMetadata(typeof(PdfExtraCropAdorner)));
        }

        public PdfExtraCropAdorner()
            : base(new Size(int.MaxValue, int.MaxValue))
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.thumbL = (Thumb)this.GetTemplateChild(ThumbLName);
            this.thumbR = (Thumb)this.GetTemplateChild(ThumbRName);
            this.thumbB = (Thumb)this.GetTemplateChild(ThumbBName);
            this.thumbT = (Thumb)this.GetTemplateChild(ThumbTName);

            // Drag start and drag completion share one handler across all four thumbs; only the
            // delta handler tells the edges apart.
            this.thumbL.DragStarted += this.Thumb_DragStarted;
            this.thumbL.DragDelta += this.ThumbL_DragDelta;
            this.thumbL.DragCompleted += this.Thumb_DragCompleted;

            this.thumbR.DragStarted += this.Thumb_DragStarted;
            this.thumbR.DragDelta += this.ThumbR_DragDelta;
            this.thumbR.DragCompleted += this.Thumb_DragCompleted;

            this.thumbB.DragStarted += this.Thumb_DragStarted;
            this.thumbB.DragDelta += this.ThumbB_DragDelta;
            this.thumbB.DragCompleted += this.Thumb_DragCompleted;

            this.thumbT.DragStarted += this.Thumb_DragStarted;
            this.thumbT.DragDelta += this.ThumbT_DragDelta;
            this.thumbT.DragCompleted += this.Thumb_DragCompleted;
        }
    }
}
