/*
 * Draws, while IsInverted is set, a colour-inverted copy of the owning annotation's appearance
 * over the control's area. OnRender gets the image from UpdateBitmap. UpdateBitmap finds the
 * enclosing AnnotationView, asks its PagePresentationView for the annotation bitmap at this
 * control's position, then composites it over white and inverts it. The image is cached until
 * Invalidate clears it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace PDF.Controls.Annotations
{
	using Point = System.Windows.Point;
	using Rect = System.Windows.Rect;
	public partial class Caret : UserControl
	{
		#region Dependency Properties

		public static readonly DependencyProperty IsInvertedProperty =
			DependencyProperty.Register("IsInverted", typeof(bool), typeof(Caret),
				new PropertyMetadata(false, OnIsInvertedChanged));

		#endregion

		#region Members

		private bool IsInverted
		{
			get { return (bool)GetValue(IsInvertedProperty); }
			set { SetValue(IsInvertedProperty, value); }
		}
		#endregion

		#region Initialization

		public Caret()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Only schedules a redraw and keeps the cached bitmap, so new content needs Invalidate.
		/// </summary>
		private static void OnIsInvertedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((d as Caret)!).InvalidateVisual();
		}

		#endregion

		#region Implementation

		internal AnnotationView? AnnotationView
		{
			get
			{
				// Walks up from the visual parent, yielding null when no AnnotationView encloses
				// the caret.
				DependencyObject? element = VisualParent as Visual;
				while (element != null)
				{
					if (element is AnnotationView)
						break;
					element = VisualTreeHelper.GetParent(element);
				}

				return element as AnnotationView;
			}
		}

		#endregion

		#region Bitmap update

		private BitmapSource? mBitmapsource;

		/// <summary>
		/// Drops the cached bitmap so the next render rebuilds it from the page.
		/// </summary>
		public void Invalidate()
		{
			mBitmapsource = null;
			InvalidateVisual();
		}

		protected BitmapSource? UpdateBitmap()
		{
			AnnotationView? annotationView = AnnotationView;
			if (annotationView == null)
				return null;

			int dpi = DisplayUtils.Dpi;

			// Converts device-independent size to device pixels, e.g. 20 units at 144 dpi gives
			// 30; a zero size skips rendering.
			int width = (int)(ActualWidth * dpi / 96);
			if (width == 0)
				return null;

			int height = (int)(ActualHeight * dpi / 96);
			if (height == 0)
				return null;

			byte[] data = new byte[width * height * 4];

			Point point = this.TranslatePoint(new Point(0, 0), annotationView.PagePresentationView);
			var buffer = annotationView.PagePresentationView.LoadAnnotationBitmap(annotationView.Annotation,
				new Rect(point, new Size(ActualWidth, ActualHeight)), Annotation.AppearanceMode.Normal, PagePresentationView.AnnotationBackground.Content);
			if (buffer == null)
				return null;

			buffer.CopyPixels(new Int32Rect(0, 0, width, height), data, width * 4, 0);
			for (int i = 0; i < width * height; ++i)
			{
				byte r = data[i * 4];
				byte g = data[i * 4 + 1];
				byte b = data[i * 4 + 2];
				byte a = data[i * 4 + 3];

				// Each channel becomes c + 255 - a and is then stored as 255 minus that, i.e. a -
				// c: a transparent pixel (a=0, c=0) ends up opaque black, and an opaque one with
				// c=200 ends up 55.
				r = (byte)(255 - a + r);
				g = (byte)(255 - a + g);
				b = (byte)(255 - a + b);
				a = 255;

				data[i * 4] = (byte)(255 - r);
				data[i * 4 + 1] = (byte)(255 - g);
				data[i * 4 + 2] = (byte)(255 - b);
				data[i * 4 + 3] = a;
			}

			return BitmapSource.Create(width, height, dpi, dpi, PixelFormats.Bgra32, null, data, width * 4);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			if (IsInverted)
			{
				// Built lazily and reused until Invalidate; a null result is retried on the next
				// render.
				if (mBitmapsource == null)
					mBitmapsource = UpdateBitmap();

				if (mBitmapsource != null)
				{
					drawingContext.DrawImage(mBitmapsource,
						new Rect(0, 0, ActualWidth, ActualHeight));
				}
			}
		}
		#endregion
	}
}
