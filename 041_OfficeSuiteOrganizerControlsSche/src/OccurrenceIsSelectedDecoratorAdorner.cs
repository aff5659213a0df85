/*
 * Draws the resize handles of a selected occurrence as white circles of radius 5, each with a
 * filled circle of radius 3 on top in the brush bound from the decorator. In month views the
 * handles sit at the left and right edges, halfway down. In other views the start handle is on the
 * top edge and the end handle on the bottom edge, each inset from a side. Positions are snapped to
 * device pixels for the DPI read on every render. Each property only affects rendering, so a
 * change redraws without a new layout.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal class OccurrenceIsSelectedDecoratorAdorner : Adorner
	{
		/// <summary>
		/// Inset of the handles from the sides in non-month views. It drops to half the width when
		/// the element is narrower than twice this value.
		/// </summary>
		private const double horizontalResizeHandleMargin = 30.0;
		private const double resizeHandleOuterRadius = 5;
		private const double resizeHandleInnerRadius = 3;

		/// <summary>
		/// Holds the DPI scale used for snapping. It is refreshed from this element at the start of
		/// each OnRender, so a DPI change is picked up on the next redraw.
		/// </summary>
		private readonly DevicePixelSnapSource devicePixelSnapSource;

		public OccurrenceIsSelectedDecoratorAdorner(UIElement uiElement) : base(uiElement)
		{
			IsHitTestVisible = false;
			IsClipEnabled = true;
			devicePixelSnapSource = new DevicePixelSnapSource();
		}

		public static readonly DependencyProperty ResizeHandleFillBrushProperty =
			DependencyProperty.Register(nameof(ResizeHandleFillBrush), typeof(Brush), typeof(OccurrenceIsSelectedDecoratorAdorner),
				new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender | FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty ContainerTypeProperty =
			DependencyProperty.Register(nameof(ContainerType), typeof(AppointmentsContainerType), typeof(OccurrenceIsSelectedDecoratorAdorner),
				new FrameworkPropertyMetadata(AppointmentsContainerType.FullMonthsView, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty CanResizeStartProperty =
			DependencyProperty.Register(nameof(CanResizeStart), typeof(bool), typeof(OccurrenceIsSelectedDecoratorAdorner),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty CanResizeEndProperty =
			DependencyProperty.Register(nameof(CanResizeEnd), typeof(bool), typeof(OccurrenceIsSelectedDecoratorAdorner),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

		public Brush ResizeHandleFillBrush
		{
			get => (Brush)GetValue(ResizeHandleFillBrushProperty);
			set => SetValue(ResizeHandleFillBrushProperty, value);
		}

		public AppointmentsContainerType ContainerType
		{
			get => (AppointmentsContainerType)GetValue(ContainerTypeProperty);
			set => SetValue(ContainerTypeProperty, value);
		}

		public bool CanResizeStart
		{
			get => (bool)GetValue(CanResizeStartProperty);
			set => SetValue(CanResizeStartProperty, value);
		}

		public bool CanResizeEnd
		{
			get => (bool)GetValue(CanResizeEndProperty);
			set => SetValue(CanResizeEndProperty, value);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			devicePixelSnapSource.SetDpiScaleFrom(this);
			var pixelSnap = devicePixelSnapSource.DevicePixelSnap;
			// Handle centres sit one snapped unit in from the edge they belong to.
			var defaultOffset = pixelSnap.SnapValue(1.0);
			// horizontalMargin is used as the y coordinate of the month-view handles: half the
			// height, snapped, minus the offset. If snapping leaves the numbers as they are, a
			// height of 20 gives 10 - 1 = 9.
			var horizontalMargin = pixelSnap.SnapValue(RenderSize.Height / 2) - defaultOffset;
			if (ContainerType.IsMonthsView())
			{
				// The start handle goes at the left edge and the end handle at the right. The
				// white circle is drawn first so the smaller filled one lies on top.
				if (CanResizeStart)
				{
					drawingContext.DrawEllipse(
							Brushes.White, null, new Point(defaultOffset, horizontalMargin), resizeHandleOuterRadius, resizeHandleOuterRadius);

					drawingContext.DrawEllipse(
						ResizeHandleFillBrush, null, new Point(defaultOffset, horizontalMargin), resizeHandleInnerRadius, resizeHandleInnerRadius);
				}

				if (CanResizeEnd)
				{
					drawingContext.DrawEllipse(
						Brushes.White, null, new Point(RenderSize.Width - defaultOffset, horizontalMargin), resizeHandleOuterRadius, resizeHandleOuterRadius);

					drawingContext.DrawEllipse(
						ResizeHandleFillBrush, null, new Point(RenderSize.Width - defaultOffset, horizontalMargin), resizeHandleInnerRadius, resizeHandleInnerRadius);
				}
			}
			else
			{
				// verticalMargin is used as the x inset of both handles from the sides.
				var verticalMargin = pixelSnap.SnapValue(horizontalResizeHandleMargin);

				// On narrow elements the handles move to the middle. If snapping leaves the values
				// as they are, a width of 40 is below 60, so the inset becomes 20 and both handles
				// share x = 20.
				if (RenderSize.Width < verticalMargin * 2)
				{
					verticalMargin = pixelSnap.SnapValue(RenderSize.Width / 2);
				}

				// The start handle sits on the top edge, inset from the right side. The end handle
				// below sits on the bottom edge, inset from the left.
				if (CanResizeStart)
				{
					drawingContext.DrawEllipse(
						Brushes.White, null, new Point(RenderSize.Width - verticalMargin, defaultOffset), resizeHandleOuterRadius, resizeHandleOuterRadius);

					drawingContext.DrawEllipse(
						ResizeHandleFillBrush, null, new Point(RenderSize.Width - verticalMargin, defaultOffset), resizeHandleInnerRadius, resizeHandleInnerRadius);
				}

				if (CanResizeEnd)
				{
					drawingContext.DrawEllipse(
						Brushes.White, null, new Point(verticalMargin, RenderSize.Height - defaultOffset), resizeHandleOuterRadius, resizeHandleOuterRadius);

					drawingContext.DrawEllipse(
						ResizeHandleFillBrush, null, new Point(verticalMargin, RenderSize.Height - defaultOffset), resizeHandleInnerRadius, resizeHandleInnerRadius);
				}
			}
		}
	}
}
