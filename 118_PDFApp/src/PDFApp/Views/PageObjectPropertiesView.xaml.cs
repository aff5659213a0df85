using System;
using System.Windows.Input;
using PDF.Controls.Editing;
using PDF.Controls.Utilities;
using PDFApp.ViewModels;
using PDFControls;

namespace PDFApp.Views
{
	public partial class PageObjectPropertiesView
	{
		public PageObjectPropertiesView()
		{
			InitializeComponent();

			// Created with a null argument; ViewModel and its Editor may both be null, so every
			// handler uses null-conditional access.
			DataContext = new PageObjectPropertiesViewModel(null);
		}

		#region Private variables/properties

		private PageObjectPropertiesViewModel ViewModel => DataContext as PageObjectPropertiesViewModel;


		#endregion

		// Controls whether the OnReplaceImage method is enabled/callable
		private void CanReplaceImage(object sender, CanExecuteRoutedEventArgs e)
		{
			// Enabled only for an image editor that is not read-only; OnReplaceImage does nothing
			// without one.
			e.CanExecute = ViewModel?.Editor is ImageEditor ie && !ViewModel.Editor.IsReadOnly;
			e.Handled = true;
		}

		/// <summary>
		/// Bring up a wizard like dialog (in two steps) that allows you to specify an image to replace the current image.
		/// This ignores the current selection but works from the current PageControl.
		/// </summary>
		private void OnReplaceImage(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;

			// Collect the image to use
			var ofd = new Microsoft.Win32.OpenFileDialog()
			{
				CheckFileExists = true,
				Filter = "Image files (*.png;*.bmp;*.jpg)|*.png;*.bmp;*.jpg|All files (*.*)|*.*"
			};

			if (ofd.ShowDialog() == true)
			{
				try
				{
					// Replace underlying image
					(ViewModel?.Editor as ImageEditor)?.SetImage(ofd.FileName);
				}
				catch (NotSupportedException)
				{
					// NotSupportedException is caught first and reported as an unsupported format;
					// any other failure is passed on as is.
					App.HandleError(App.UnsupportedFormatErrorId);
				}
				catch (Exception exc)
				{
					App.HandleError(exc);
				}
			}
		}

		/// <summary>
		/// Flip the selected object(s) horizontally
		/// </summary>
		private void OnFlipHorizontally(object sender, ExecutedRoutedEventArgs e)
		{
			// Any exception from the flip is reported and the command is still marked handled.
			try
			{
				ViewModel?.Editor?.FlipHorizontally();
			}
			catch (Exception exc)
			{
				App.HandleError(exc);
			}
			finally
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Flip the selected object(s) vertically
		/// </summary>
		private void OnFlipVertically(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				ViewModel?.Editor?.FlipVertically();
			}
			catch (Exception exc)
			{
				App.HandleError(exc);
			}
			finally
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Control OnFlip(Horizontal|Vertical) UI state
		/// </summary>
		private void CanFlipObject(object sender, CanExecuteRoutedEventArgs e)
		{
			// Text block editors never allow flipping, even when writable.
			e.CanExecute = ViewModel?.Editor != null && !ViewModel.Editor.IsReadOnly && !(ViewModel.Editor is TextBlockEditor);
			e.Handled = true;
		}

		/// <summary>
		/// Control OnRotate(Clockwise|Counterclockwise) UI state
		/// </summary>
		private void CanRotateObject(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ViewModel?.Editor != null && !ViewModel.Editor.IsReadOnly && ViewModel.Editor.SupportsRotation;
			e.Handled = true;
		}

		/// <summary>
		/// Rotate -90 degrees
		/// </summary>
		private void OnRotateClockwise(object sender, ExecutedRoutedEventArgs e)
		{
			// The clockwise command passes -90 to Rotate, so the editor treats positive angles as
			// counterclockwise.
			try
			{
				ViewModel?.Editor?.Rotate(-90);
			}
			catch (Exception exc)
			{
				App.HandleError(exc);
			}
			finally
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Rotate +90 degrees
		/// </summary>
		private void OnRotateCounterclockwise(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				ViewModel?.Editor?.Rotate(90);
			}
			catch (Exception exc)
			{
				App.HandleError(exc);
			}
			finally
			{
				e.Handled = true;
			}
		}
	}
}
