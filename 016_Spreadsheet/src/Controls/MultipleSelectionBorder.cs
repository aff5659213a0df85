/*
 * Draws the outline of a multi-cell selection and cuts the active cell's area out of the inside
 * border, so the active cell can carry its own outline. A BoundingBox change collapses or shows
 * the control, places it on a parent Canvas, sizes it, and then rebuilds the clip. An
 * ActiveCellBox change only rebuilds the clip. The clip cannot be built until OnApplyTemplate has
 * fetched the named borders, so UpdateClip does nothing before that.
 */
namespace Spreadsheet.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    /// <summary>
    /// A control that outlines a multiple cell selection and leaves the active cell out of its inside border
    /// </summary>
    [TemplatePart(Name = "InsideBorder", Type = typeof(Border))]
    [TemplatePart(Name = "ActiveCellBorder", Type = typeof(Border))]
	[TemplatePart(Name = "OutsideBorder", Type = typeof(Border))]
	public class MultipleSelectionBorder : Control
	{
		#region properties
        /// <summary>
        /// Each template part is null until a template is applied, or if the template lacks that
        /// name or it is not a Border.
        /// </summary>
        private Border OutsideBorder;
        private Border InsideBorder;
        private Border ActiveCellBorder;
        




        /// <summary>
        /// The identifier for the <see cref="BoundingBoxProperty"/> dependency property
        /// </summary>
        public static readonly DependencyProperty BoundingBoxProperty = DependencyProperty.Register("BoundingBox",
            typeof(Rect), typeof(MultipleSelectionBorder),
            new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnBoundingBoxChanged)));

        /// <summary>
        /// Gets or sets the bounding box.
        /// </summary>
        /// <value>The bounding box.</value>
        public Rect BoundingBox
        {
            get { return (Rect)this.GetValue(BoundingBoxProperty); }
            set { this.SetValue(BoundingBoxProperty, value); }
        }

        /// <summary>
        /// The identifier for the <see cref="ActiveCellBoxProperty"/> dependency property
        /// </summary>
        public static readonly DependencyProperty ActiveCellBoxProperty = DependencyProperty.Register("ActiveCellBox",
            typeof(Rect), typeof(MultipleSelectionBorder),
            new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.AffectsRender, OnActiveCellBoxChanged));

        /// <summary>
        /// Gets or sets the active cell box.
        /// </summary>
        /// <value>The active cell box.</value>
        public Rect ActiveCellBox
        {
            get { return (Rect)this.GetValue(ActiveCellBoxProperty); }
            set { this.SetValue(ActiveCellBoxProperty, value); }
        }


		/// <summary>
		/// Initializes static members of the <see cref="MultipleSelectionBorder"/> class.
		/// </summary>
		static MultipleSelectionBorder()
		{
			// Makes WPF look up the default style, and with it the template that holds the named
			// borders, by this type.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MultipleSelectionBorder), new FrameworkPropertyMetadata(typeof(MultipleSelectionBorder)));
		}
        #endregion

        /// <summary>
        /// Re-reads the parts each time a template is applied, then re-clips so that boxes set
        /// before the template existed take effect.
        /// </summary>
        public override void OnApplyTemplate()
        {
            OutsideBorder = this.GetTemplateChild("OutsideBorder") as Border;
            InsideBorder = this.GetTemplateChild("InsideBorder") as Border;
            ActiveCellBorder = this.GetTemplateChild("ActiveCellBorder") as Border;
            UpdateClip();
        }

        /// <summary>
        /// An empty rectangle hides the control; any other places and sizes it, e.g.
        /// Rect(40,20,100,60) gives Left 40, Top 20, Width 100, Height 60.
        /// </summary>
        private static void OnBoundingBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultipleSelectionBorder v = d as MultipleSelectionBorder;
            Rect newValue = (Rect)e.NewValue;

            if (newValue.IsEmpty)
            {
                v.Visibility = Visibility.Collapsed;
                return;
            }
            v.Visibility = Visibility.Visible;

            // These attached properties only position the control when its parent is a Canvas.
            d.SetValue(Canvas.TopProperty, newValue.Top);
            d.SetValue(Canvas.LeftProperty, newValue.Left);
            
            v.Width = newValue.Width;
            v.Height = newValue.Height;
            // Re-clips because the clip geometry is built from the bounding box's width and
            // height.
            v.UpdateClip();
        }

        /// <summary>
        /// The active cell affects only the cutout, not the control's position or size.
        /// </summary>
        private static void OnActiveCellBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultipleSelectionBorder v = d as MultipleSelectionBorder;
            v.UpdateClip();
        }

        /// <summary>
        /// The clip is the whole bounding area minus the active cell, with the cell shifted to
        /// coordinates relative to the bounding box's top-left corner.
        /// </summary>
        private void UpdateClip()
        {
            if(InsideBorder == null)
                return;
            // Rect.Contains returns false when either rectangle is empty, so an empty active cell
            // gives no cutout.
            bool clipped = BoundingBox.Contains(ActiveCellBox);
            if (clipped)
            {
                try
                {
                    CombinedGeometry geometry = new CombinedGeometry();
                    geometry.GeometryCombineMode = GeometryCombineMode.Exclude;
                    geometry.Geometry1 = new RectangleGeometry(new Rect(0, 0, BoundingBox.Width, BoundingBox.Height));
                    // Example: bounding box at (40,20) and active cell (70,35,30,15) give the
                    // local rectangle (30,15,30,15).
                    Rect rect = new Rect(ActiveCellBox.Left - BoundingBox.Left, ActiveCellBox.Top-BoundingBox.Top, ActiveCellBox.Width, ActiveCellBox.Height);
                    // Shifts by the outer border's top and left margin and padding, and shrinks by
                    // its bottom and right margin, to match the inside border's space.
                    rect.Y -= OutsideBorder.Margin.Top + OutsideBorder.Padding.Top;
                    rect.X -= OutsideBorder.Margin.Left+OutsideBorder.Padding.Left;
                    rect.Height -= OutsideBorder.Margin.Bottom;
                    rect.Width -= OutsideBorder.Margin.Right;
                    // Grows the hole by 1 on every side, e.g. (30,15,30,15) becomes (29,14,32,17),
                    // so the inside border's edge does not show around the cell.
                    rect.Inflate(+1, +1);
                    geometry.Geometry2 = new RectangleGeometry(rect);

                    // Restores the unexpanded rectangle so the active cell border is placed on the
                    // cell itself.
                    rect.Inflate(-1, -1);
                    InsideBorder.Clip = geometry;
                    if (ActiveCellBorder != null)
                    {
                        ActiveCellBorder.Width = rect.Width;
                        ActiveCellBorder.Height = rect.Height;
                        ActiveCellBorder.SetValue(Canvas.TopProperty, rect.Top);
                        ActiveCellBorder.SetValue(Canvas.LeftProperty, rect.Left);
                        ActiveCellBorder.Visibility = Visibility.Visible;
                    }

                }
                catch { clipped = false; }
            }
            // Covers both an active cell outside the selection and a failure while building the
            // clip.
            if (!clipped)
            {
                InsideBorder.Clip = null;
                if (ActiveCellBorder != null)
                {
                    ActiveCellBorder.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
