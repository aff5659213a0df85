/*
 * ScrollViewer with two extra Thickness properties for its horizontal and vertical scroll bar
 * margins, both zero on every side by default.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor
{
	public class ThinScrollViewer : ScrollViewer
	{
		/// <summary>
		/// Nothing in this class reads either margin; they take effect only through whatever binds
		/// to them, such as a control template.
		/// </summary>
		public static readonly DependencyProperty HorizontalScrollBarMarginProperty =
			DependencyProperty.Register(nameof(HorizontalScrollBarMargin), typeof(Thickness),
										typeof(ThinScrollViewer), new PropertyMetadata(new Thickness()));
		public Thickness HorizontalScrollBarMargin
		{
			get
			{
				return (Thickness)GetValue(HorizontalScrollBarMarginProperty);
			}
			set
			{
				SetValue(HorizontalScrollBarMarginProperty, value);
			}
		}

		public static readonly DependencyProperty VerticalScrollBarMarginProperty =
			DependencyProperty.Register(nameof(VerticalScrollBarMargin), typeof(Thickness),
										typeof(ThinScrollViewer), new PropertyMetadata(new Thickness()));
		public Thickness VerticalScrollBarMargin
		{
			get
			{
				return (Thickness)GetValue(VerticalScrollBarMarginProperty);
			}
			set
			{
				SetValue(VerticalScrollBarMarginProperty, value);
			}
		}
	}
}
