using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PDF;
using PDF.Controls;
using PDF.Controls.Collections;

namespace PDFApp.Views
{
	public partial class AnnotationPopout : UserControl
	{
		public AnnotationPopout()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Marks every mouse-up handled here, so handlers further along the route never see clicks
		/// made inside the popout.
		/// </summary>
		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			// Do not let click events to bubble down to the PDF attached to the PageControl
			// This can result in flashing the review tools as popup stays visible while you click.
			e.Handled = true;

			base.OnMouseUp(e);
		}

		#region Event Handlers

		private void Popout_Loaded(object sender, RoutedEventArgs e)
		{
			// Force focus into the parent layout panel so lost focus events fire correctly
			Contents.Focus();
			// Put the caret after any existing text so typing appends rather than overwrites from
			// the start.
			Contents.CaretIndex = Contents.Text.Length;
		}

		#endregion
	}
}
