using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PDFApp.Views
{
	/// <summary>
	/// Draw a static Drawing scaled to fit the available space
	/// </summary>
	public class DrawingHost: FrameworkElement
	{
		public Drawing Drawing
		{
			get => mDrawing;
			set
			{
				mDrawing = value;

				// Redraw now
				InvalidateVisual();
			}
		}
		private Drawing mDrawing = null;

		public bool Strech { get; set; }

		/// <summary>
		/// Without Strech the measured size is the drawing bounds times the fit scale, e.g. a
		/// 200x100 drawing in 100x100 space reports 100x50.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			var size = base.MeasureOverride(availableSize);
			if (Drawing != null && !Strech)
			{
				double fitScale = CalcFitScale(availableSize);
				size.Width = Drawing.Bounds.Width * fitScale;
				size.Height = Drawing.Bounds.Height * fitScale;
			}

			return size;
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			var d = Drawing;
			if (d == null) return;

			if (Strech)
			{
				// Stretch scales each axis independently, so the aspect ratio is not kept.
				var scaleTransform = new ScaleTransform(this.RenderSize.Width / d.Bounds.Width, this.RenderSize.Height / d.Bounds.Height);
				drawingContext.PushTransform(scaleTransform);
			}
			else
			{
				var fitScale = CalcFitScale(this.RenderSize);
				var scaleTransform = new ScaleTransform(fitScale, fitScale);
				drawingContext.PushTransform(scaleTransform);
			}

			// Shifts the drawing so its bounds origin lands at the control origin before scaling;
			// the transform pushed first is applied last.
			var xform = new TranslateTransform(-d.Bounds.X, -d.Bounds.Y);
			drawingContext.PushTransform(xform);

			// Draw it
			drawingContext.DrawDrawing(d);

			// restore the Graphics transform
			drawingContext.Pop();
			// One Pop per pushed transform: the translate, then the scale.
			drawingContext.Pop();
		}

		/// <summary>
		/// Calculate the scale factor needed to fit full drawing contents in the available panel space.
		/// </summary>
		/// <param name="availableSize">Size of available panel space</param>
		/// <returns>Scale factor to use</returns>
		private double CalcFitScale(Size availableSize)
		{
			double fitScale = 1;
			if (availableSize.Width < mDrawing.Bounds.Width)
			{
				fitScale = availableSize.Width / mDrawing.Bounds.Width;
			}

			if (availableSize.Height < (mDrawing.Bounds.Height * fitScale))
			{
				fitScale = availableSize.Height / mDrawing.Bounds.Height;
			}

			return fitScale;
		}
	}
}
